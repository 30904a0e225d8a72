// Stand-in for Mirror's message plumbing (Mirror networking): stable name hashes, message ids, packing and the handler wrappers, and the one-time run of the weaver's InitReadWriters.
using System;
using System.Reflection;
using UnityEngine;

namespace Mirror
{
    internal delegate void NetworkMessageDelegate(NetworkConnection conn, NetworkReader reader, int channelId);

    internal static class StableHash
    {
        internal static int Compute(string text)
        {
            unchecked
            {
                uint hash = 2166136261;
                foreach (char c in text)
                {
                    hash = (hash ^ c) * 16777619;
                }
                return (int)hash;
            }
        }
    }

    internal static class NetworkMessageId<T> where T : struct, NetworkMessage
    {
        public static readonly ushort Id = (ushort)(StableHash.Compute(typeof(T).FullName) & 0xFFFF);
    }

    internal static class NetworkMessages
    {
        public static void Pack<T>(T message, NetworkWriter writer) where T : struct, NetworkMessage
        {
            writer.WriteUShort(NetworkMessageId<T>.Id);
            writer.Write(message);
        }

        public static bool UnpackId(NetworkReader reader, out ushort messageId)
        {
            if (reader.Remaining < 2)
            {
                messageId = 0;
                return false;
            }
            messageId = reader.ReadUShort();
            return true;
        }

        public static NetworkMessageDelegate WrapHandler<T, C>(Action<C, T, int> handler, bool requireAuthentication)
            where T : struct, NetworkMessage
            where C : NetworkConnection
        {
            return (conn, reader, channelId) =>
            {
                if (requireAuthentication && !conn.isAuthenticated)
                {
                    Debug.LogWarning($"Disconnecting connection: {conn}. Received message {typeof(T)} that required authentication, but the user has not authenticated yet");
                    conn.Disconnect();
                    return;
                }
                T message = reader.Read<T>();
                handler((C)conn, message, channelId);
            };
        }
    }

    internal static class GeneratedReadWriters
    {
        private static bool attempted;

        internal static void Ensure()
        {
            if (attempted)
            {
                return;
            }
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType("Mirror.GeneratedNetworkCode", false);
                MethodInfo init = type == null ? null : type.GetMethod("InitReadWriters", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static, null, Type.EmptyTypes, null);
                if (init != null)
                {
                    attempted = true;
                    init.Invoke(null, null);
                }
            }
        }
    }
}
