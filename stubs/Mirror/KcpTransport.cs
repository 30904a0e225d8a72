// Stand-in for kcp2k's KcpTransport (Mirror's default UDP transport): its port as a plain field; no sockets are opened.
using Mirror;

namespace kcp2k
{
    public class KcpTransport : Transport
    {
        public ushort Port = 7777;

        public override string ToString()
        {
            return $"KCP [{Port}]";
        }
    }
}
