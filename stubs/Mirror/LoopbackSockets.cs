// Stand-in for the sockets under Mirror's transports (kcp2k, FizzySteamworks): TCP on the loopback address, each message framed by its
// length and channel; what arrives is queued by the socket threads and handed to the transport's events on the main thread each network tick.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Mirror
{
    internal struct LoopbackEvent
    {
        public int kind;
        public int connectionId;
        public byte[] data;
        public int channelId;
        public string address;

        public const int Connected = 0;
        public const int Data = 1;
        public const int Disconnected = 2;
    }

    internal sealed class LoopbackPeer
    {
        private readonly TcpClient client;
        private readonly NetworkStream stream;
        private readonly object sendLock = new object();
        private int closed;

        public LoopbackPeer(TcpClient client)
        {
            this.client = client;
            client.NoDelay = true;
            stream = client.GetStream();
        }

        public string address;

        public bool Send(ArraySegment<byte> segment, int channelId)
        {
            byte[] frame = new byte[segment.Count + 5];
            BitConverter.GetBytes(segment.Count).CopyTo(frame, 0);
            frame[4] = (byte)channelId;
            Buffer.BlockCopy(segment.Array, segment.Offset, frame, 5, segment.Count);
            try
            {
                lock (sendLock)
                {
                    stream.Write(frame, 0, frame.Length);
                }
                return true;
            }
            catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException || e is InvalidOperationException)
            {
                Close();
                return false;
            }
        }

        /// <summary>The next message, or null when the other side has gone.</summary>
        public byte[] Receive(out int channelId)
        {
            channelId = 0;
            byte[] header = new byte[5];
            if (!ReadExactly(header))
            {
                return null;
            }
            int length = BitConverter.ToInt32(header, 0);
            if (length < 0 || length > 16 * 1024 * 1024)
            {
                return null;
            }
            byte[] data = new byte[length];
            if (!ReadExactly(data))
            {
                return null;
            }
            channelId = header[4];
            return data;
        }

        private bool ReadExactly(byte[] buffer)
        {
            int read = 0;
            try
            {
                while (read < buffer.Length)
                {
                    int count = stream.Read(buffer, read, buffer.Length - read);
                    if (count <= 0)
                    {
                        return false;
                    }
                    read += count;
                }
                return true;
            }
            catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException || e is InvalidOperationException)
            {
                return false;
            }
        }

        public void Close()
        {
            if (Interlocked.Exchange(ref closed, 1) == 0)
            {
                try
                {
                    client.Close();
                }
                catch (SocketException)
                {
                }
            }
        }
    }

    /// <summary>The listening side: accepts connections on 127.0.0.1 and numbers them from 1 (0 is the host's own client).</summary>
    internal sealed class LoopbackServer
    {
        private readonly ConcurrentQueue<LoopbackEvent> events = new ConcurrentQueue<LoopbackEvent>();
        private readonly ConcurrentDictionary<int, LoopbackPeer> peers = new ConcurrentDictionary<int, LoopbackPeer>();
        private readonly bool helloFirst;
        private TcpListener listener;
        private int nextConnectionId;

        /// <param name="helloFirst">the first message of each client names it (its address as the transport reports it)</param>
        public LoopbackServer(bool helloFirst)
        {
            this.helloFirst = helloFirst;
        }

        public bool Active
        {
            get { return listener != null; }
        }

        public int Port { get; private set; }

        /// <summary>Listens on the port; throws a SocketException when it is taken.</summary>
        public void Start(int port)
        {
            TcpListener starting = new TcpListener(IPAddress.Loopback, port);
            starting.Start();
            listener = starting;
            Port = ((IPEndPoint)starting.LocalEndpoint).Port;
            Thread accept = new Thread(() => Accept(starting)) { IsBackground = true, Name = "Loopback server " + Port };
            accept.Start();
        }

        private void Accept(TcpListener from)
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = from.AcceptTcpClient();
                }
                catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    return;
                }
                LoopbackPeer peer = new LoopbackPeer(client) { address = ((IPEndPoint)client.Client.RemoteEndPoint).Address.ToString() };
                int connectionId = Interlocked.Increment(ref nextConnectionId);
                peers[connectionId] = peer;
                Thread read = new Thread(() => Read(connectionId, peer)) { IsBackground = true, Name = "Loopback connection " + connectionId };
                read.Start();
            }
        }

        private void Read(int connectionId, LoopbackPeer peer)
        {
            int channelId;
            if (helloFirst)
            {
                byte[] hello = peer.Receive(out channelId);
                if (hello == null)
                {
                    peers.TryRemove(connectionId, out _);
                    peer.Close();
                    return;
                }
                peer.address = System.Text.Encoding.UTF8.GetString(hello);
            }
            events.Enqueue(new LoopbackEvent { kind = LoopbackEvent.Connected, connectionId = connectionId, address = peer.address });
            byte[] data;
            while ((data = peer.Receive(out channelId)) != null)
            {
                events.Enqueue(new LoopbackEvent { kind = LoopbackEvent.Data, connectionId = connectionId, data = data, channelId = channelId });
            }
            peer.Close();
            events.Enqueue(new LoopbackEvent { kind = LoopbackEvent.Disconnected, connectionId = connectionId });
        }

        public void Send(int connectionId, ArraySegment<byte> segment, int channelId)
        {
            if (peers.TryGetValue(connectionId, out LoopbackPeer peer))
            {
                peer.Send(segment, channelId);
            }
        }

        public void Disconnect(int connectionId)
        {
            if (peers.TryGetValue(connectionId, out LoopbackPeer peer))
            {
                peer.Close();
            }
        }

        public string Address(int connectionId)
        {
            return peers.TryGetValue(connectionId, out LoopbackPeer peer) ? peer.address : string.Empty;
        }

        public void Poll(Transport transport)
        {
            while (events.TryDequeue(out LoopbackEvent e))
            {
                switch (e.kind)
                {
                    case LoopbackEvent.Connected:
                        transport.OnServerConnected?.Invoke(e.connectionId);
                        break;
                    case LoopbackEvent.Data:
                        transport.OnServerDataReceived?.Invoke(e.connectionId, new ArraySegment<byte>(e.data), e.channelId);
                        break;
                    default:
                        peers.TryRemove(e.connectionId, out _);
                        transport.OnServerDisconnected?.Invoke(e.connectionId);
                        break;
                }
            }
        }

        public void Stop()
        {
            TcpListener stopping = listener;
            listener = null;
            if (stopping != null)
            {
                stopping.Stop();
            }
            foreach (KeyValuePair<int, LoopbackPeer> peer in peers)
            {
                peer.Value.Close();
            }
            peers.Clear();
            while (events.TryDequeue(out _))
            {
            }
        }
    }

    /// <summary>The connecting side: one connection to 127.0.0.1.</summary>
    internal sealed class LoopbackClient
    {
        private readonly ConcurrentQueue<LoopbackEvent> events = new ConcurrentQueue<LoopbackEvent>();
        private LoopbackPeer peer;
        private int generation;

        public void Connect(string host, int port, string hello)
        {
            Disconnect();
            int current = ++generation;
            Thread connect = new Thread(() =>
            {
                TcpClient client = new TcpClient(AddressFamily.InterNetwork);
                try
                {
                    client.Connect(host == "localhost" ? IPAddress.Loopback : IPAddress.Parse(host), port);
                }
                catch (Exception e) when (e is SocketException || e is FormatException)
                {
                    client.Close();
                    events.Enqueue(new LoopbackEvent { kind = LoopbackEvent.Disconnected, connectionId = current });
                    return;
                }
                LoopbackPeer connected = new LoopbackPeer(client);
                if (hello != null)
                {
                    byte[] bytes = System.Text.Encoding.UTF8.GetBytes(hello);
                    connected.Send(new ArraySegment<byte>(bytes), 0);
                }
                peer = connected;
                events.Enqueue(new LoopbackEvent { kind = LoopbackEvent.Connected, connectionId = current });
                byte[] data;
                int channelId;
                while ((data = connected.Receive(out channelId)) != null)
                {
                    events.Enqueue(new LoopbackEvent { kind = LoopbackEvent.Data, connectionId = current, data = data, channelId = channelId });
                }
                connected.Close();
                events.Enqueue(new LoopbackEvent { kind = LoopbackEvent.Disconnected, connectionId = current });
            }) { IsBackground = true, Name = "Loopback client" };
            connect.Start();
        }

        public bool Connected
        {
            get { return peer != null; }
        }

        public void Send(ArraySegment<byte> segment, int channelId)
        {
            LoopbackPeer current = peer;
            if (current != null)
            {
                current.Send(segment, channelId);
            }
        }

        public void Poll(Transport transport)
        {
            while (events.TryDequeue(out LoopbackEvent e))
            {
                if (e.connectionId != generation)
                {
                    continue;
                }
                switch (e.kind)
                {
                    case LoopbackEvent.Connected:
                        transport.OnClientConnected?.Invoke();
                        break;
                    case LoopbackEvent.Data:
                        transport.OnClientDataReceived?.Invoke(new ArraySegment<byte>(e.data), e.channelId);
                        break;
                    default:
                        peer = null;
                        transport.OnClientDisconnected?.Invoke();
                        break;
                }
            }
        }

        public void Disconnect()
        {
            generation++;
            LoopbackPeer current = peer;
            peer = null;
            if (current != null)
            {
                current.Close();
            }
        }
    }
}
