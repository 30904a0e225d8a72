// Stand-in for Mirror's NetworkClient (Mirror networking): the client side; in host mode it talks to NetworkServer through the local connection pair and handles its queued messages each network tick; a remote client connects through the transport and makes the spawned objects from their prefabs.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Mirror
{
    public static class NetworkClient
    {
        private enum ConnectState
        {
            None,
            Connecting,
            Connected,
            Disconnecting,
            Disconnected
        }

        private static readonly Dictionary<ushort, NetworkMessageDelegate> handlers = new Dictionary<ushort, NetworkMessageDelegate>();
        private static ConnectState connectState = ConnectState.None;

        public static readonly Dictionary<uint, NetworkIdentity> spawned = new Dictionary<uint, NetworkIdentity>();

        public static Action OnConnectedEvent;
        public static Action OnDisconnectedEvent;

        public static NetworkConnectionToServer connection { get; internal set; }
        public static NetworkIdentity localPlayer { get; internal set; }
        public static bool ready { get; set; }

        public static bool isLoadingScene;
        private static readonly Queue<byte[]> heldMessages = new Queue<byte[]>();

        public static bool active
        {
            get { return connectState == ConnectState.Connecting || connectState == ConnectState.Connected; }
        }

        public static bool activeHost
        {
            get { return connection is LocalConnectionToServer; }
        }

        public static bool isConnected
        {
            get { return connectState == ConnectState.Connected; }
        }

        public static void Connect(string address)
        {
            Connect(transport => transport.ClientConnect(address));
        }

        public static void Connect(Uri uri)
        {
            Connect(transport => transport.ClientConnect(uri));
        }

        private static void Connect(Action<Transport> connect)
        {
            NetworkLoop.Hook();
            handlers.Clear();
            RegisterSystemHandlers(false);
            connectState = ConnectState.Connecting;
            connection = new NetworkConnectionToServer();
            Transport transport = Transport.active;
            if (transport != null)
            {
                transport.OnClientConnected = OnTransportConnected;
                transport.OnClientDataReceived = OnTransportData;
                transport.OnClientDisconnected = OnTransportDisconnected;
                connect(transport);
            }
        }

        public static void ConnectHost()
        {
            NetworkLoop.Hook();
            handlers.Clear();
            RegisterSystemHandlers(true);
            LocalConnectionToServer toServer = new LocalConnectionToServer();
            LocalConnectionToClient toClient = new LocalConnectionToClient();
            toServer.connectionToClient = toClient;
            toClient.connectionToServer = toServer;
            connection = toServer;
            NetworkServer.SetLocalConnection(toClient);
            connectState = ConnectState.Connected;
        }

        internal static void ConnectLocalServer()
        {
            NetworkServer.OnConnected(NetworkServer.localConnection);
            ((LocalConnectionToServer)connection).connectedEventPending = true;
        }

        private static void RegisterSystemHandlers(bool hostMode)
        {
            RegisterHandler<ObjectSpawnStartedMessage>(msg => { }, false);
            RegisterHandler<ObjectSpawnFinishedMessage>(msg => { }, false);
            RegisterHandler<NotReadyMessage>(OnNotReady, false);
            RegisterHandler<RpcMessage>(OnRPCMessage, false);
            if (hostMode)
            {
                RegisterHandler<SpawnMessage>(OnHostClientSpawn, false);
                RegisterHandler<ObjectDestroyMessage>(msg => { }, false);
            }
            else
            {
                RegisterHandler<SpawnMessage>(OnSpawn, false);
                RegisterHandler<EntityStateMessage>(OnEntityState, false);
                RegisterHandler<ObjectDestroyMessage>(OnObjectDestroy, false);
            }
        }

        public static void RegisterHandler<T>(Action<T> handler, bool requireAuthentication = true) where T : struct, NetworkMessage
        {
            ushort id = NetworkMessageId<T>.Id;
            if (handlers.ContainsKey(id))
            {
                Debug.LogWarning($"NetworkClient.RegisterHandler replacing handler for {typeof(T).FullName}, id={id}. If replacement is intentional, use ReplaceHandler instead to avoid this warning.");
            }
            handlers[id] = NetworkMessages.WrapHandler<T, NetworkConnection>((conn, msg, channelId) => handler(msg), requireAuthentication);
        }

        public static void ReplaceHandler<T>(Action<T> handler, bool requireAuthentication = true) where T : struct, NetworkMessage
        {
            handlers[NetworkMessageId<T>.Id] = NetworkMessages.WrapHandler<T, NetworkConnection>((conn, msg, channelId) => handler(msg), requireAuthentication);
        }

        public static void Send<T>(T message, int channelId = 0) where T : struct, NetworkMessage
        {
            if (connection == null || !isConnected)
            {
                Debug.LogError("NetworkClient Send when not connected to a server");
                return;
            }
            connection.Send(message, channelId);
        }

        public static bool Ready()
        {
            if (ready && connection != null && connection.isReady)
            {
                Debug.LogError("NetworkClient is already ready. It shouldn't be called twice.");
                return false;
            }
            if (connection == null)
            {
                Debug.LogError("Ready() called with invalid connection object: conn=null");
                return false;
            }
            ready = true;
            connection.isReady = true;
            connection.Send(new ReadyMessage());
            return true;
        }

        public static bool AddPlayer()
        {
            if (connection == null)
            {
                Debug.LogError("AddPlayer requires a valid NetworkClient.connection.");
                return false;
            }
            if (!ready)
            {
                Debug.LogError("AddPlayer requires a ready NetworkClient.");
                return false;
            }
            if (connection.identity != null || localPlayer != null)
            {
                Debug.LogError("NetworkClient.AddPlayer: a PlayerController was already added. Did you call AddPlayer twice?");
                return false;
            }
            connection.Send(new AddPlayerMessage());
            return true;
        }

        internal static void InvokeConnected()
        {
            if (OnConnectedEvent != null)
            {
                try
                {
                    OnConnectedEvent();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            else if (connection != null)
            {
                connection.isAuthenticated = true;
            }
        }

        private static void OnTransportConnected()
        {
            if (connectState == ConnectState.Connecting)
            {
                connectState = ConnectState.Connected;
                InvokeConnected();
            }
        }

        internal static void OnTransportData(ArraySegment<byte> data, int channelId)
        {
            if (connection == null)
            {
                return;
            }
            // as Mirror does, messages that come while a scene loads wait until it is loaded
            if (isLoadingScene || heldMessages.Count > 0)
            {
                heldMessages.Enqueue(data.ToArray());
                return;
            }
            Dispatch(data, channelId);
        }

        private static void Dispatch(ArraySegment<byte> data, int channelId)
        {
            NetworkReader reader = new NetworkReader(data);
            ushort messageId;
            if (!NetworkMessages.UnpackId(reader, out messageId))
            {
                Debug.LogError("NetworkClient: received a message with an invalid header.");
                return;
            }
            NetworkMessageDelegate handler;
            if (!handlers.TryGetValue(messageId, out handler))
            {
                Debug.LogWarning($"Unknown message id: {messageId}. This can happen if no handler was registered for this message.");
                return;
            }
            try
            {
                handler(connection, reader, channelId);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal static void OnTransportDisconnected()
        {
            if (connectState == ConnectState.Disconnected || connectState == ConnectState.None)
            {
                return;
            }
            // as Mirror does, the event comes before the state changes: a lost connection is still connected in it, a left one disconnecting
            if (OnDisconnectedEvent != null)
            {
                try
                {
                    OnDisconnectedEvent();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            connectState = ConnectState.Disconnected;
            ready = false;
        }

        internal static void NetworkUpdate()
        {
            while (!isLoadingScene && heldMessages.Count > 0 && connection != null)
            {
                Dispatch(new ArraySegment<byte>(heldMessages.Dequeue()), 0);
            }
            LocalConnectionToServer local = connection as LocalConnectionToServer;
            if (local != null)
            {
                local.Update();
            }
        }

        private static void OnHostClientSpawn(SpawnMessage message)
        {
            NetworkIdentity identity;
            if (!NetworkServer.spawned.TryGetValue(message.netId, out identity) || identity == null)
            {
                return;
            }
            spawned[message.netId] = identity;
            if (message.isLocalPlayer)
            {
                localPlayer = identity;
            }
            identity.isOwned = message.isOwner;
            identity.isClient = true;
            identity.NotifyAuthority();
            identity.OnStartClient();
            if (ReferenceEquals(localPlayer, identity))
            {
                identity.connectionToServer = connection;
                identity.OnStartLocalPlayer();
            }
        }

        private static readonly Dictionary<uint, GameObject> prefabs = new Dictionary<uint, GameObject>();

        /// <summary>A prefab that the server may spawn, known by its asset id (made from its name when it has none).</summary>
        public static void RegisterPrefab(GameObject prefab)
        {
            NetworkIdentity identity = prefab != null ? prefab.GetComponent<NetworkIdentity>() : null;
            if (identity == null)
            {
                Debug.LogError($"Could not register '{prefab}' since it contains no NetworkIdentity component");
                return;
            }
            if (identity.assetId == 0)
            {
                identity.assetId = (uint)StableHash.Compute(prefab.name);
            }
            prefabs[identity.assetId] = prefab;
        }

        /// <summary>A remote client makes the object the server spawned from its prefab, with the server's [SyncVar] values.</summary>
        private static void OnSpawn(SpawnMessage message)
        {
            NetworkIdentity identity;
            if (!spawned.TryGetValue(message.netId, out identity) || identity == null)
            {
                GameObject prefab;
                if (!prefabs.TryGetValue(message.assetId, out prefab))
                {
                    Debug.LogError($"Failed to spawn server object, did you forget to add it to the NetworkManager? assetId={message.assetId} netId={message.netId}");
                    return;
                }
                GameObject obj = UnityEngine.Object.Instantiate(prefab, message.position, message.rotation);
                obj.name = $"{prefab.name} [netId={message.netId}]";
                obj.transform.localScale = message.scale;
                identity = obj.GetComponent<NetworkIdentity>();
                identity.netId = message.netId;
                spawned[message.netId] = identity;
            }
            identity.isClient = true;
            identity.isOwned = message.isOwner;
            identity.connectionToServer = connection;
            if (message.isLocalPlayer)
            {
                localPlayer = identity;
                connection.identity = identity;
            }
            ApplySyncVars(identity, message.payload);
            identity.NotifyAuthority();
            identity.OnStartClient();
            if (message.isLocalPlayer)
            {
                identity.OnStartLocalPlayer();
            }
        }

        private static void OnEntityState(EntityStateMessage message)
        {
            NetworkIdentity identity;
            if (spawned.TryGetValue(message.netId, out identity) && identity != null)
            {
                ApplySyncVars(identity, message.payload);
            }
            else
            {
                Debug.LogWarning($"Did not find target for sync message for {message.netId}. Were all prefabs added to the NetworkManager's spawnable list?");
            }
        }

        private static void ApplySyncVars(NetworkIdentity identity, ArraySegment<byte> payload)
        {
            NetworkReader reader = new NetworkReader(payload);
            NetworkBehaviour[] behaviours = identity.NetworkBehaviours;
            while (reader.Remaining > 0)
            {
                int index = reader.ReadByte();
                if (index >= behaviours.Length)
                {
                    Debug.LogWarning($"Component [{index}] not found for [netId={identity.netId}]");
                    return;
                }
                behaviours[index].DeserializeSyncVars(reader);
            }
        }

        private static void OnNotReady(NotReadyMessage message)
        {
            ready = false;
            if (connection != null)
            {
                connection.isReady = false;
            }
        }

        private static void OnRPCMessage(RpcMessage message)
        {
            NetworkIdentity identity;
            if (spawned.TryGetValue(message.netId, out identity) && identity != null)
            {
                identity.HandleRemoteCall(message.componentIndex, message.functionHash, RemoteCallType.ClientRpc, new NetworkReader(message.payload), null);
            }
            else
            {
                Debug.LogWarning($"Spawned object not found when handling ClientRpc message [netId={message.netId}]");
            }
        }

        private static void OnObjectDestroy(ObjectDestroyMessage message)
        {
            NetworkIdentity identity;
            if (spawned.TryGetValue(message.netId, out identity))
            {
                spawned.Remove(message.netId);
                if (identity != null)
                {
                    identity.OnStopClient();
                    UnityEngine.Object.Destroy(identity.gameObject);
                }
            }
        }

        public static void Disconnect()
        {
            if (connectState != ConnectState.Connecting && connectState != ConnectState.Connected)
            {
                return;
            }
            connectState = ConnectState.Disconnecting;
            ready = false;
            if (connection != null)
            {
                connection.Disconnect();
            }
            OnTransportDisconnected();
        }

        public static void Shutdown()
        {
            heldMessages.Clear();
            isLoadingScene = false;
            bool remote = connection != null && !activeHost;
            foreach (NetworkIdentity identity in new List<NetworkIdentity>(spawned.Values))
            {
                if (identity != null)
                {
                    if (identity.isLocalPlayer)
                    {
                        identity.OnStopLocalPlayer();
                    }
                    identity.OnStopClient();
                    identity.isClient = false;
                    if (remote && identity.sceneId == 0)
                    {
                        // the objects that the server spawned go with the connection
                        UnityEngine.Object.Destroy(identity.gameObject);
                    }
                }
            }
            spawned.Clear();
            handlers.Clear();
            if (Transport.active != null)
            {
                Transport.active.OnClientConnected = null;
                Transport.active.OnClientDataReceived = null;
                Transport.active.OnClientDisconnected = null;
            }
            connection = null;
            localPlayer = null;
            ready = false;
            connectState = ConnectState.None;
            OnConnectedEvent = null;
            OnDisconnectedEvent = null;
        }
    }
}
