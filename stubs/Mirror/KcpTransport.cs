// Stand-in for kcp2k's KcpTransport (Mirror's default UDP transport): its port as a plain field, moving Mirror's messages over
// TCP on the loopback address (stubs/Mirror/LoopbackTransport.cs); the setting TERRASCAPE_KCP_PORT, when set, replaces the port.
using System;
using Mirror;

namespace kcp2k
{
    public class KcpTransport : LoopbackTransport
    {
        public ushort Port = 7777;

        public KcpTransport() : base(false)
        {
        }

        private protected override int ListenPort => PortSetting("TERRASCAPE_KCP_PORT", Port);

        public override void ClientConnect(string address)
        {
            client.Connect(address, ListenPort, null);
        }

        public override void ClientConnect(Uri uri)
        {
            client.Connect(uri.Host, uri.IsDefaultPort || uri.Port <= 0 ? ListenPort : uri.Port, null);
        }

        public override string ToString()
        {
            return $"KCP [{Port}]";
        }
    }
}
