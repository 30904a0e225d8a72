// Stand-in for Mirror's NetworkWriter, Writer<T> and the writer pool (Mirror networking): a growing byte buffer; Write<T> goes through the registry that the weaver's InitReadWriters fills.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Mirror
{
    public static class Writer<T>
    {
        public static Action<NetworkWriter, T> write;
    }

    public class NetworkWriter
    {
        public const int DefaultCapacity = 1500;

        internal byte[] buffer = new byte[DefaultCapacity];

        public int Position;

        public int Capacity
        {
            get { return buffer.Length; }
        }

        public void Reset()
        {
            Position = 0;
        }

        internal Span<byte> Reserve(int count)
        {
            if (buffer.Length < Position + count)
            {
                Array.Resize(ref buffer, Math.Max(Position + count, buffer.Length * 2));
            }
            Span<byte> span = new Span<byte>(buffer, Position, count);
            Position += count;
            return span;
        }

        public void WriteBytes(byte[] array, int offset, int count)
        {
            if (count > 0)
            {
                new ReadOnlySpan<byte>(array, offset, count).CopyTo(Reserve(count));
            }
        }

        public byte[] ToArray()
        {
            return new ReadOnlySpan<byte>(buffer, 0, Position).ToArray();
        }

        public ArraySegment<byte> ToArraySegment()
        {
            return new ArraySegment<byte>(buffer, 0, Position);
        }

        public static implicit operator ArraySegment<byte>(NetworkWriter writer)
        {
            return writer.ToArraySegment();
        }

        public void Write<T>(T value)
        {
            Action<NetworkWriter, T> writeDelegate = Writer<T>.write;
            if (writeDelegate == null)
            {
                GeneratedReadWriters.Ensure();
                writeDelegate = Writer<T>.write;
            }
            if (writeDelegate == null)
            {
                Debug.LogError($"No writer found for {typeof(T)}. Use a type supported by Mirror or define a custom writer extension for {typeof(T)}.");
                return;
            }
            writeDelegate(this, value);
        }

        public override string ToString()
        {
            return $"[{BitConverter.ToString(buffer, 0, Position)} @ {Position}/{Capacity}]";
        }
    }

    public class NetworkWriterPooled : NetworkWriter, IDisposable
    {
        public void Dispose()
        {
            NetworkWriterPool.Return(this);
        }
    }

    public static class NetworkWriterPool
    {
        private static readonly Stack<NetworkWriterPooled> pool = new Stack<NetworkWriterPooled>();

        public static NetworkWriterPooled Get()
        {
            NetworkWriterPooled writer = pool.Count > 0 ? pool.Pop() : new NetworkWriterPooled();
            writer.Reset();
            return writer;
        }

        public static void Return(NetworkWriterPooled writer)
        {
            if (writer != null && !pool.Contains(writer))
            {
                pool.Push(writer);
            }
        }
    }
}
