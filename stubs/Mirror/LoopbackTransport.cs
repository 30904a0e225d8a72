// Stand-in for what Mirror's transports (kcp2k, FizzySteamworks) share here: a server and a client over the loopback sockets
// (LoopbackSockets.cs), polled each network tick; each transport says where it listens and how a client connects.
using System;

namespace Mirror
{
    public abstract class LoopbackTransport : Transport
    {
        private protected readonly LoopbackServer server;
        private protected readonly LoopbackClient client = new LoopbackClient();

        private protected LoopbackTransport(bool helloFirst)
        {
            server = new LoopbackServer(helloFirst);
        }

        private protected abstract int ListenPort { get; }

        /// <summary>The port an environment setting names, else the fallback.</summary>
        private protected static int PortSetting(string name, int fallback)
        {
            string setting = Environment.GetEnvironmentVariable(name);
            return !string.IsNullOrEmpty(setting) && ushort.TryParse(setting.Trim(), out ushort port) ? port : fallback;
        }

        public override void ClientSend(ArraySegment<byte> segment, int channelId = 0)
        {
            client.Send(segment, channelId);
        }

        public override void ClientDisconnect()
        {
            client.Disconnect();
        }

        public override void ServerStart()
        {
            server.Start(ListenPort);
        }

        public override void ServerSend(int connectionId, ArraySegment<byte> segment, int channelId = 0)
        {
            server.Send(connectionId, segment, channelId);
        }

        public override void ServerDisconnect(int connectionId)
        {
            server.Disconnect(connectionId);
        }

        public override string ServerGetClientAddress(int connectionId)
        {
            return server.Address(connectionId);
        }

        public override void ServerStop()
        {
            server.Stop();
        }

        public override void ClientEarlyUpdate()
        {
            client.Poll(this);
        }

        public override void ServerEarlyUpdate()
        {
            server.Poll(this);
        }
    }
}
