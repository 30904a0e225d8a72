// Stand-in for Mirror's Transport (Mirror networking): the seam between NetworkServer/NetworkClient and the wire; this base keeps its events; the transports that move bytes poll their sockets in the early updates.
using System;
using UnityEngine;

namespace Mirror
{
    public abstract class Transport : MonoBehaviour
    {
        public static Transport active;

        public Action OnClientConnected;
        public Action<ArraySegment<byte>, int> OnClientDataReceived;
        public Action OnClientDisconnected;
        public Action<int> OnServerConnected;
        public Action<int, ArraySegment<byte>, int> OnServerDataReceived;
        public Action<int> OnServerDisconnected;

        public virtual void ClientConnect(string address)
        {
        }

        public virtual void ClientConnect(Uri uri)
        {
            ClientConnect(uri.Host);
        }

        public virtual void ClientSend(ArraySegment<byte> segment, int channelId = 0)
        {
        }

        public virtual void ClientDisconnect()
        {
        }

        public virtual void ServerStart()
        {
        }

        public virtual void ServerSend(int connectionId, ArraySegment<byte> segment, int channelId = 0)
        {
        }

        public virtual void ServerDisconnect(int connectionId)
        {
        }

        public virtual string ServerGetClientAddress(int connectionId)
        {
            return string.Empty;
        }

        public virtual void ServerStop()
        {
        }

        public virtual void ClientEarlyUpdate()
        {
        }

        public virtual void ServerEarlyUpdate()
        {
        }
    }
}
