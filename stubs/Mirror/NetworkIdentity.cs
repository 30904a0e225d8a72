// Stand-in for Mirror's NetworkIdentity (Mirror networking): an object's network id, its server/client/ownership state and the start/stop callbacks of its NetworkBehaviours.
using System;
using UnityEngine;

namespace Mirror
{
    public sealed class NetworkIdentity : MonoBehaviour
    {
        public ulong sceneId;

        [SerializeField] private uint _assetId;

        private NetworkBehaviour[] networkBehaviours;
        private bool serverStarted;
        private bool clientStarted;
        private bool localPlayerStarted;
        private bool hadAuthority;
        internal bool destroyCalled;

        public uint netId { get; internal set; }
        public uint assetId
        {
            get { return _assetId; }
            internal set { _assetId = value; }
        }
        public bool isServer { get; internal set; }
        public bool isClient { get; internal set; }
        public bool isOwned { get; internal set; }
        public NetworkConnectionToClient connectionToClient { get; internal set; }
        public NetworkConnection connectionToServer { get; internal set; }

        public bool isLocalPlayer
        {
            get { return ReferenceEquals(NetworkClient.localPlayer, this); }
        }

        public bool isClientOnly
        {
            get { return isClient && !isServer; }
        }

        public bool isServerOnly
        {
            get { return isServer && !isClient; }
        }

        public NetworkBehaviour[] NetworkBehaviours
        {
            get
            {
                if (networkBehaviours == null)
                {
                    networkBehaviours = GetComponentsInChildren<NetworkBehaviour>(true);
                }
                return networkBehaviours;
            }
        }

        internal void SetClientOwner(NetworkConnectionToClient conn)
        {
            if (connectionToClient != null && !ReferenceEquals(connectionToClient, conn))
            {
                Debug.LogError($"Object {this} netId={netId} already has an owner. Use RemoveClientAuthority() first");
                return;
            }
            connectionToClient = conn;
            if (conn != null)
            {
                conn.owned.Add(this);
            }
        }

        private void ForEachBehaviour(Action<NetworkBehaviour> callback)
        {
            foreach (NetworkBehaviour behaviour in NetworkBehaviours)
            {
                try
                {
                    callback(behaviour);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        internal void OnStartServer()
        {
            if (serverStarted)
            {
                return;
            }
            serverStarted = true;
            ForEachBehaviour(b => b.OnStartServer());
        }

        internal void OnStopServer()
        {
            if (!serverStarted)
            {
                return;
            }
            serverStarted = false;
            ForEachBehaviour(b => b.OnStopServer());
        }

        internal void OnStartClient()
        {
            if (clientStarted)
            {
                return;
            }
            clientStarted = true;
            ForEachBehaviour(b => b.OnStartClient());
        }

        internal void OnStopClient()
        {
            if (!clientStarted)
            {
                return;
            }
            clientStarted = false;
            ForEachBehaviour(b => b.OnStopClient());
        }

        internal void OnStartLocalPlayer()
        {
            if (localPlayerStarted)
            {
                return;
            }
            localPlayerStarted = true;
            ForEachBehaviour(b => b.OnStartLocalPlayer());
        }

        internal void OnStopLocalPlayer()
        {
            if (!localPlayerStarted)
            {
                return;
            }
            localPlayerStarted = false;
            ForEachBehaviour(b => b.OnStopLocalPlayer());
        }

        internal void NotifyAuthority()
        {
            if (!hadAuthority && isOwned)
            {
                ForEachBehaviour(b => b.OnStartAuthority());
            }
            if (hadAuthority && !isOwned)
            {
                ForEachBehaviour(b => b.OnStopAuthority());
            }
            hadAuthority = isOwned;
        }

        internal void HandleRemoteCall(byte componentIndex, ushort functionHash, RemoteCallType callType, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            NetworkBehaviour[] behaviours = NetworkBehaviours;
            if (componentIndex >= behaviours.Length)
            {
                Debug.LogWarning($"Component [{componentIndex}] not found for [netId={netId}]");
                return;
            }
            if (!RemoteProcedureCalls.Invoke(functionHash, callType, reader, behaviours[componentIndex], senderConnection))
            {
                Debug.LogError($"Found no receiver for incoming {callType} [{functionHash}] on {name}, the server and client should have the same NetworkBehaviour instances [netId={netId}].");
            }
        }

        internal void ResetState()
        {
            serverStarted = false;
            clientStarted = false;
            localPlayerStarted = false;
            isServer = false;
            isClient = false;
            isOwned = false;
            NotifyAuthority();
            netId = 0;
            connectionToServer = null;
            connectionToClient = null;
            if (ReferenceEquals(NetworkClient.localPlayer, this))
            {
                NetworkClient.localPlayer = null;
            }
        }

        private void OnDestroy()
        {
            if (isServer && !destroyCalled)
            {
                NetworkServer.DestroyObject(this, false);
            }
            if (ReferenceEquals(NetworkClient.localPlayer, this))
            {
                NetworkClient.localPlayer = null;
            }
            if (isClient && netId != 0)
            {
                NetworkClient.spawned.Remove(netId);
            }
        }
    }
}
