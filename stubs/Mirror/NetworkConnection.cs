// Stand-in for Mirror's connections (Mirror networking): NetworkConnection and its server-side and client-side kinds; the local pair used in host mode delivers in process.
using System;
using System.Collections.Generic;

namespace Mirror
{
    public abstract class NetworkConnection
    {
        public readonly int connectionId;
        public bool isAuthenticated;
        public bool isReady;
        public readonly HashSet<NetworkIdentity> owned = new HashSet<NetworkIdentity>();

        protected NetworkConnection()
        {
        }

        protected NetworkConnection(int connectionId)
        {
            this.connectionId = connectionId;
        }

        public NetworkIdentity identity { get; internal set; }

        public void Send<T>(T message, int channelId = 0) where T : struct, NetworkMessage
        {
            using (NetworkWriterPooled writer = NetworkWriterPool.Get())
            {
                NetworkMessages.Pack(message, writer);
                Send(writer.ToArraySegment(), channelId);
            }
        }

        internal abstract void Send(ArraySegment<byte> segment, int channelId);

        public abstract void Disconnect();

        public override string ToString()
        {
            return $"connection({connectionId})";
        }
    }

    public class NetworkConnectionToClient : NetworkConnection
    {
        public NetworkConnectionToClient(int networkConnectionId) : base(networkConnectionId)
        {
        }

        public virtual string address
        {
            get { return Transport.active != null ? Transport.active.ServerGetClientAddress(connectionId) : string.Empty; }
        }

        internal override void Send(ArraySegment<byte> segment, int channelId)
        {
            if (Transport.active != null)
            {
                Transport.active.ServerSend(connectionId, segment, channelId);
            }
        }

        public override void Disconnect()
        {
            isReady = false;
            if (Transport.active != null)
            {
                Transport.active.ServerDisconnect(connectionId);
            }
        }
    }

    public class NetworkConnectionToServer : NetworkConnection
    {
        public virtual string address
        {
            get { return NetworkManager.singleton != null ? NetworkManager.singleton.networkAddress : string.Empty; }
        }

        internal override void Send(ArraySegment<byte> segment, int channelId)
        {
            if (Transport.active != null)
            {
                Transport.active.ClientSend(segment, channelId);
            }
        }

        public override void Disconnect()
        {
            isReady = false;
            if (Transport.active != null)
            {
                Transport.active.ClientDisconnect();
            }
        }
    }

    public class LocalConnectionToClient : NetworkConnectionToClient
    {
        internal LocalConnectionToServer connectionToServer;

        public LocalConnectionToClient() : base(0)
        {
        }

        public override string address
        {
            get { return "localhost"; }
        }

        internal override void Send(ArraySegment<byte> segment, int channelId)
        {
            if (connectionToServer != null)
            {
                connectionToServer.queue.Enqueue(new ArraySegment<byte>(segment.Array, segment.Offset, segment.Count).ToArray());
            }
        }

        public override void Disconnect()
        {
            isReady = false;
            if (connectionToServer != null)
            {
                connectionToServer.Disconnect();
            }
        }
    }

    public class LocalConnectionToServer : NetworkConnectionToServer
    {
        internal LocalConnectionToClient connectionToClient;
        internal readonly Queue<byte[]> queue = new Queue<byte[]>();
        internal bool connectedEventPending;

        public override string address
        {
            get { return "localhost"; }
        }

        internal override void Send(ArraySegment<byte> segment, int channelId)
        {
            if (segment.Count == 0)
            {
                UnityEngine.Debug.LogError("LocalConnection.Send cannot send zero bytes");
                return;
            }
            NetworkServer.OnTransportData(connectionToClient.connectionId, segment, channelId);
        }

        internal void Update()
        {
            if (connectedEventPending)
            {
                connectedEventPending = false;
                NetworkClient.InvokeConnected();
            }
            while (queue.Count > 0 && NetworkClient.connection == this)
            {
                NetworkClient.OnTransportData(new ArraySegment<byte>(queue.Dequeue()), 0);
            }
        }

        public override void Disconnect()
        {
            isReady = false;
            connectionToClient.isReady = false;
            queue.Clear();
            NetworkServer.RemoveLocalConnection();
            NetworkClient.OnTransportDisconnected();
        }
    }
}
