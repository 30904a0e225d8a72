// Stand-in for kcp2k's KcpTransport (Mirror's default UDP transport): its port as a plain field, moving Mirror's messages over
// TCP on the loopback address (stubs/Mirror/LoopbackSockets.cs); the setting TERRASCAPE_KCP_PORT, when set, replaces the port.
using System;
using Mirror;

namespace kcp2k
{
    public class KcpTransport : Transport
    {
        public ushort Port = 7777;

        private readonly LoopbackServer server = new LoopbackServer(false);
        private readonly LoopbackClient client = new LoopbackClient();

        private int ListenPort
        {
            get
            {
                string setting = Environment.GetEnvironmentVariable("TERRASCAPE_KCP_PORT");
                return !string.IsNullOrEmpty(setting) && ushort.TryParse(setting.Trim(), out ushort port) ? port : Port;
            }
        }

        public override void ClientConnect(string address)
        {
            client.Connect(address, ListenPort, null);
        }

        public override void ClientConnect(Uri uri)
        {
            client.Connect(uri.Host, uri.IsDefaultPort || uri.Port <= 0 ? ListenPort : uri.Port, null);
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

        public override string ToString()
        {
            return $"KCP [{Port}]";
        }
    }
}
