// Stand-in for Mirror's network update loop (Mirror networking): before each frame's Update it polls the transport, delivers the host client's queued messages and the server's messages held back during a scene load.
using UnityEngine;

namespace Mirror
{
    public static class NetworkLoop
    {
        private static bool hooked;

        internal static void Hook()
        {
            if (!hooked)
            {
                hooked = true;
                EngineLoop.BeforeUpdate += Tick;
            }
        }

        public static void Tick()
        {
            if (Transport.active != null)
            {
                Transport.active.ServerEarlyUpdate();
                Transport.active.ClientEarlyUpdate();
            }
            NetworkServer.NetworkUpdate();
            NetworkClient.NetworkUpdate();
        }
    }
}
