// Stand-in for Mirror's NetworkReader and Reader<T> (Mirror networking): reads a byte segment; Read<T> goes through the registry that the weaver's InitReadWriters fills.
using System;
using System.IO;
using UnityEngine;

namespace Mirror
{
    public static class Reader<T>
    {
        public static Func<NetworkReader, T> read;
    }

    public class NetworkReader
    {
        internal ArraySegment<byte> buffer;

        public int Position;

        public NetworkReader(ArraySegment<byte> segment)
        {
            buffer = segment;
        }

        public NetworkReader(byte[] bytes)
        {
            buffer = new ArraySegment<byte>(bytes ?? Array.Empty<byte>());
        }

        public int Remaining
        {
            get { return buffer.Count - Position; }
        }

        public int Capacity
        {
            get { return buffer.Count; }
        }

        public ArraySegment<byte> ReadBytesSegment(int count)
        {
            if (count < 0 || Remaining < count)
            {
                throw new EndOfStreamException($"ReadBytesSegment can't read {count} bytes because it would read past the end of the stream. {this}");
            }
            ArraySegment<byte> result = new ArraySegment<byte>(buffer.Array, buffer.Offset + Position, count);
            Position += count;
            return result;
        }

        internal ReadOnlySpan<byte> Take(int count)
        {
            ArraySegment<byte> segment = ReadBytesSegment(count);
            return new ReadOnlySpan<byte>(segment.Array, segment.Offset, segment.Count);
        }

        public byte[] ReadBytes(int count)
        {
            return Take(count).ToArray();
        }

        public T Read<T>()
        {
            Func<NetworkReader, T> readDelegate = Reader<T>.read;
            if (readDelegate == null)
            {
                GeneratedReadWriters.Ensure();
                readDelegate = Reader<T>.read;
            }
            if (readDelegate == null)
            {
                Debug.LogError($"No reader found for {typeof(T)}. Use a type supported by Mirror or define a custom reader extension for {typeof(T)}.");
                return default;
            }
            return readDelegate(this);
        }

        public override string ToString()
        {
            string bytes = buffer.Array == null ? string.Empty : BitConverter.ToString(buffer.Array, buffer.Offset, buffer.Count);
            return $"[{bytes} @ {Position}/{Capacity}]";
        }
    }
}
