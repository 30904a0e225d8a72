// Stand-in for Mirror's network update loop (Mirror networking): before each frame's Update it delivers the host client's queued messages and the server's messages held back during a scene load.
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
            NetworkServer.NetworkUpdate();
            NetworkClient.NetworkUpdate();
        }
    }
}
