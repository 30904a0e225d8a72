// Stand-in for Mirror's NetworkServer (Mirror networking): connections, spawned objects, message handlers, Commands, readiness and spawning/destroying, all in process.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Mirror
{
    public static class NetworkServer
    {
        private struct PendingMessage
        {
            public int connectionId;
            public byte[] data;
            public int channelId;
        }

        private static readonly Dictionary<ushort, NetworkMessageDelegate> handlers = new Dictionary<ushort, NetworkMessageDelegate>();
        private static readonly Queue<PendingMessage> pending = new Queue<PendingMessage>();
        private static uint nextNetworkId = 1;

        public static readonly Dictionary<int, NetworkConnectionToClient> connections = new Dictionary<int, NetworkConnectionToClient>();
        public static readonly Dictionary<uint, NetworkIdentity> spawned = new Dictionary<uint, NetworkIdentity>();

        public static Action<NetworkConnectionToClient> OnConnectedEvent;
        public static Action<NetworkConnectionToClient> OnDisconnectedEvent;

        public static bool active { get; internal set; }
        public static bool isLoadingScene;
        public static int maxConnections;
        public static LocalConnectionToClient localConnection { get; private set; }

        public static bool activeHost
        {
            get { return localConnection != null; }
        }

        public static void Listen(int maxConns)
        {
            maxConnections = maxConns;
            NetworkLoop.Hook();
            handlers.Clear();
            RegisterMessageHandlers();
            Transport transport = Transport.active;
            if (transport != null)
            {
                transport.OnServerConnected = OnTransportConnected;
                transport.OnServerDataReceived = OnTransportData;
                transport.OnServerDisconnected = OnTransportDisconnected;
                transport.ServerStart();
            }
            active = true;
        }

        private static void RegisterMessageHandlers()
        {
            RegisterHandler<ReadyMessage>((conn, msg) => SetClientReady(conn));
            RegisterHandler<CommandMessage>(OnCommandMessage);
        }

        public static void RegisterHandler<T>(Action<NetworkConnectionToClient, T> handler, bool requireAuthentication = true) where T : struct, NetworkMessage
        {
            ushort id = NetworkMessageId<T>.Id;
            if (handlers.ContainsKey(id))
            {
                Debug.LogWarning($"NetworkServer.RegisterHandler replacing handler for {typeof(T).FullName}, id={id}. If replacement is intentional, use ReplaceHandler instead to avoid this warning.");
            }
            handlers[id] = NetworkMessages.WrapHandler<T, NetworkConnectionToClient>((conn, msg, channelId) => handler(conn, msg), requireAuthentication);
        }

        public static void ReplaceHandler<T>(Action<NetworkConnectionToClient, T> handler, bool requireAuthentication = true) where T : struct, NetworkMessage
        {
            handlers[NetworkMessageId<T>.Id] = NetworkMessages.WrapHandler<T, NetworkConnectionToClient>((conn, msg, channelId) => handler(conn, msg), requireAuthentication);
        }

        private static void RegisterHandler<T>(Action<NetworkConnectionToClient, T, int> handler) where T : struct, NetworkMessage
        {
            handlers[NetworkMessageId<T>.Id] = NetworkMessages.WrapHandler(handler, true);
        }

        internal static void SetLocalConnection(LocalConnectionToClient conn)
        {
            if (localConnection != null)
            {
                Debug.LogError("Local connection already exists");
                return;
            }
            localConnection = conn;
        }

        internal static void RemoveLocalConnection()
        {
            if (localConnection != null)
            {
                connections.Remove(localConnection.connectionId);
                localConnection = null;
            }
        }

        internal static void OnConnected(NetworkConnectionToClient conn)
        {
            if (connections.ContainsKey(conn.connectionId))
            {
                Debug.LogWarning($"Server already has a connection with id {conn.connectionId}");
                return;
            }
            connections[conn.connectionId] = conn;
            if (OnConnectedEvent != null)
            {
                OnConnectedEvent(conn);
            }
            else
            {
                conn.isAuthenticated = true;
            }
        }

        private static void OnTransportConnected(int connectionId)
        {
            if (connectionId == 0 || connections.ContainsKey(connectionId) || connections.Count >= maxConnections)
            {
                Transport.active.ServerDisconnect(connectionId);
                return;
            }
            OnConnected(new NetworkConnectionToClient(connectionId));
        }

        private static void OnTransportDisconnected(int connectionId)
        {
            NetworkConnectionToClient conn;
            if (connections.TryGetValue(connectionId, out conn))
            {
                connections.Remove(connectionId);
                OnDisconnected(conn);
            }
        }

        private static void OnDisconnected(NetworkConnectionToClient conn)
        {
            if (OnDisconnectedEvent != null)
            {
                OnDisconnectedEvent(conn);
            }
            else
            {
                DestroyPlayerForConnection(conn);
            }
        }

        internal static void OnTransportData(int connectionId, ArraySegment<byte> data, int channelId)
        {
            if (isLoadingScene || pending.Count > 0)
            {
                pending.Enqueue(new PendingMessage { connectionId = connectionId, data = data.ToArray(), channelId = channelId });
                if (!isLoadingScene)
                {
                    FlushPending();
                }
                return;
            }
            Dispatch(connectionId, data, channelId);
        }

        private static void FlushPending()
        {
            while (!isLoadingScene && pending.Count > 0)
            {
                PendingMessage message = pending.Dequeue();
                Dispatch(message.connectionId, new ArraySegment<byte>(message.data), message.channelId);
            }
        }

        private static void Dispatch(int connectionId, ArraySegment<byte> data, int channelId)
        {
            NetworkConnectionToClient conn;
            if (!connections.TryGetValue(connectionId, out conn))
            {
                Debug.LogError($"HandleData Unknown connectionId:{connectionId}");
                return;
            }
            NetworkReader reader = new NetworkReader(data);
            ushort messageId;
            if (!NetworkMessages.UnpackId(reader, out messageId))
            {
                Debug.LogWarning($"Invalid message header for connection:{conn}.");
                conn.Disconnect();
                return;
            }
            NetworkMessageDelegate handler;
            if (!handlers.TryGetValue(messageId, out handler))
            {
                Debug.LogWarning($"Unknown message id: {messageId} for connection: {conn}. This can happen if no handler was registered for this message.");
                return;
            }
            try
            {
                handler(conn, reader, channelId);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal static void NetworkUpdate()
        {
            if (!isLoadingScene)
            {
                FlushPending();
            }
            if (active)
            {
                BroadcastChangedSyncVars();
            }
        }

        private static void OnCommandMessage(NetworkConnectionToClient conn, CommandMessage msg, int channelId)
        {
            if (!conn.isReady)
            {
                if (channelId == 0)
                {
                    Debug.LogWarning("Command received while client is not ready.\nThis may be ignored if client intentionally set NotReady.");
                }
                return;
            }
            NetworkIdentity identity;
            if (!spawned.TryGetValue(msg.netId, out identity))
            {
                if (channelId == 0)
                {
                    Debug.LogWarning($"Spawned object not found when handling Command message netId={msg.netId}");
                }
                return;
            }
            if (RemoteProcedureCalls.CommandRequiresAuthority(msg.functionHash) && !ReferenceEquals(identity.connectionToClient, conn))
            {
                Debug.LogWarning($"Command for object without authority [netId={msg.netId}]");
                return;
            }
            identity.HandleRemoteCall(msg.componentIndex, msg.functionHash, RemoteCallType.Command, new NetworkReader(msg.payload), conn);
        }

        public static void SendToAll<T>(T message, int channelId = 0, bool sendToReadyOnly = false) where T : struct, NetworkMessage
        {
            if (!active)
            {
                Debug.LogWarning("Can not send using NetworkServer.SendToAll<T>(T msg) because NetworkServer is not active");
                return;
            }
            foreach (NetworkConnectionToClient conn in new List<NetworkConnectionToClient>(connections.Values))
            {
                if (!sendToReadyOnly || conn.isReady)
                {
                    conn.Send(message, channelId);
                }
            }
        }

        public static void SetClientReady(NetworkConnectionToClient conn)
        {
            conn.isReady = true;
            conn.Send(new ObjectSpawnStartedMessage());
            foreach (NetworkIdentity identity in new List<NetworkIdentity>(spawned.Values))
            {
                if (identity != null && identity.gameObject.activeSelf)
                {
                    SendSpawnMessage(identity, conn);
                }
            }
            conn.Send(new ObjectSpawnFinishedMessage());
        }

        public static void SetClientNotReady(NetworkConnectionToClient conn)
        {
            if (conn.isReady)
            {
                conn.isReady = false;
                conn.Send(new NotReadyMessage());
            }
        }

        public static void SetAllClientsNotReady()
        {
            foreach (NetworkConnectionToClient conn in new List<NetworkConnectionToClient>(connections.Values))
            {
                SetClientNotReady(conn);
            }
        }

        public static bool SpawnObjects()
        {
            return active;
        }

        private static NetworkIdentity GetOrAddIdentity(GameObject obj)
        {
            NetworkIdentity identity = obj.GetComponent<NetworkIdentity>();
            return identity != null ? identity : obj.AddComponent<NetworkIdentity>();
        }

        public static void Spawn(GameObject obj, NetworkConnectionToClient ownerConnection = null)
        {
            if (!active)
            {
                Debug.LogError($"SpawnObject for {obj}, NetworkServer is not active. Cannot spawn objects without an active server.");
                return;
            }
            if (obj == null)
            {
                Debug.LogError("SpawnObject: the object is null.");
                return;
            }
            NetworkIdentity identity = GetOrAddIdentity(obj);
            if (identity.netId != 0 && spawned.ContainsKey(identity.netId))
            {
                Debug.LogWarning($"{identity.name} [netId={identity.netId}] was already spawned.");
                return;
            }
            if (ownerConnection != null)
            {
                identity.SetClientOwner(ownerConnection);
                if (ownerConnection is LocalConnectionToClient)
                {
                    identity.isOwned = true;
                }
            }
            identity.destroyCalled = false;
            identity.netId = nextNetworkId++;
            identity.isServer = true;
            spawned[identity.netId] = identity;
            identity.OnStartServer();
            foreach (NetworkConnectionToClient conn in new List<NetworkConnectionToClient>(connections.Values))
            {
                if (conn.isReady)
                {
                    SendSpawnMessage(identity, conn);
                }
            }
        }

        private static void SendSpawnMessage(NetworkIdentity identity, NetworkConnectionToClient conn)
        {
            Transform transform = identity.transform;
            conn.Send(new SpawnMessage
            {
                netId = identity.netId,
                isLocalPlayer = ReferenceEquals(conn.identity, identity),
                isOwner = ReferenceEquals(identity.connectionToClient, conn),
                sceneId = identity.sceneId,
                assetId = identity.assetId,
                position = transform.localPosition,
                rotation = transform.localRotation,
                scale = transform.localScale,
                payload = conn is LocalConnectionToClient ? new ArraySegment<byte>(Array.Empty<byte>()) : SyncVarPayload(identity, false)
            });
        }

        /// <summary>The [SyncVar] values of the identity's behaviours (all of them, or of those changed since the last send): each behaviour's index, then its values.</summary>
        private static ArraySegment<byte> SyncVarPayload(NetworkIdentity identity, bool changedOnly)
        {
            NetworkWriter writer = new NetworkWriter();
            NetworkBehaviour[] behaviours = identity.NetworkBehaviours;
            for (int i = 0; i < behaviours.Length; i++)
            {
                if (behaviours[i] != null && behaviours[i].HasSyncVars && (!changedOnly || behaviours[i].syncVarDirtyBits != 0))
                {
                    writer.WriteByte((byte)i);
                    behaviours[i].SerializeSyncVars(writer);
                }
            }
            return writer.ToArraySegment();
        }

        /// <summary>Sends the changed [SyncVar] values of each spawned object to the remote clients that are ready.</summary>
        private static void BroadcastChangedSyncVars()
        {
            foreach (NetworkIdentity identity in new List<NetworkIdentity>(spawned.Values))
            {
                if (identity == null)
                {
                    continue;
                }
                bool changed = false;
                foreach (NetworkBehaviour behaviour in identity.NetworkBehaviours)
                {
                    changed |= behaviour != null && behaviour.HasSyncVars && behaviour.syncVarDirtyBits != 0;
                }
                if (!changed)
                {
                    continue;
                }
                ArraySegment<byte> payload = SyncVarPayload(identity, true);
                foreach (NetworkBehaviour behaviour in identity.NetworkBehaviours)
                {
                    if (behaviour != null)
                    {
                        behaviour.ClearAllDirtyBits();
                    }
                }
                foreach (NetworkConnectionToClient conn in new List<NetworkConnectionToClient>(connections.Values))
                {
                    if (conn.isReady && !(conn is LocalConnectionToClient))
                    {
                        conn.Send(new EntityStateMessage { netId = identity.netId, payload = payload });
                    }
                }
            }
        }

        public static bool AddPlayerForConnection(NetworkConnectionToClient conn, GameObject player)
        {
            if (conn == null || player == null)
            {
                Debug.LogWarning("AddPlayer: connection or player object is null.");
                return false;
            }
            NetworkIdentity identity = GetOrAddIdentity(player);
            if (conn.identity != null)
            {
                Debug.Log("AddPlayer: player object already exists");
                return false;
            }
            conn.identity = identity;
            identity.SetClientOwner(conn);
            if (conn is LocalConnectionToClient)
            {
                identity.isOwned = true;
                NetworkClient.localPlayer = identity;
            }
            if (!conn.isReady)
            {
                SetClientReady(conn);
            }
            if (identity.netId == 0 || !spawned.ContainsKey(identity.netId))
            {
                Spawn(player, conn);
            }
            else
            {
                SendSpawnMessage(identity, conn);
            }
            return true;
        }

        public static void RemovePlayerForConnection(NetworkConnection conn, bool destroyServerObject = false)
        {
            if (conn == null)
            {
                throw new ArgumentNullException(nameof(conn));
            }
            NetworkConnectionToClient toClient = conn as NetworkConnectionToClient;
            if (toClient == null && conn is LocalConnectionToServer local)
            {
                toClient = local.connectionToClient;
            }
            if (toClient == null)
            {
                throw new ArgumentException($"{conn} is not a connection of this server.", nameof(conn));
            }
            NetworkIdentity identity = toClient.identity;
            if (identity == null)
            {
                return;
            }
            toClient.identity = null;
            if (destroyServerObject)
            {
                Destroy(identity.gameObject);
            }
            else
            {
                UnSpawn(identity.gameObject);
            }
        }

        public static void DestroyPlayerForConnection(NetworkConnectionToClient conn)
        {
            foreach (NetworkIdentity identity in new List<NetworkIdentity>(conn.owned))
            {
                if (identity != null)
                {
                    Destroy(identity.gameObject);
                }
            }
            conn.owned.Clear();
            conn.identity = null;
        }

        public static void Destroy(GameObject obj)
        {
            NetworkIdentity identity = obj != null ? obj.GetComponent<NetworkIdentity>() : null;
            if (identity == null)
            {
                Debug.LogWarning($"NetworkServer.Destroy: {obj} has no NetworkIdentity.");
                return;
            }
            DestroyObject(identity, true);
        }

        public static void UnSpawn(GameObject obj)
        {
            NetworkIdentity identity = obj != null ? obj.GetComponent<NetworkIdentity>() : null;
            if (identity != null)
            {
                DestroyObject(identity, false);
                identity.ResetState();
            }
        }

        internal static void DestroyObject(NetworkIdentity identity, bool destroyGameObject)
        {
            if (identity.netId == 0 || !spawned.Remove(identity.netId))
            {
                if (destroyGameObject && !identity.destroyCalled)
                {
                    identity.destroyCalled = true;
                    UnityEngine.Object.Destroy(identity.gameObject);
                }
                return;
            }
            if (identity.connectionToClient != null)
            {
                identity.connectionToClient.owned.Remove(identity);
                if (ReferenceEquals(identity.connectionToClient.identity, identity))
                {
                    identity.connectionToClient.identity = null;
                }
            }
            foreach (NetworkConnectionToClient conn in new List<NetworkConnectionToClient>(connections.Values))
            {
                if (conn.isReady && !(conn is LocalConnectionToClient))
                {
                    conn.Send(new ObjectDestroyMessage { netId = identity.netId });
                }
            }
            if (NetworkClient.active && activeHost)
            {
                if (identity.isLocalPlayer)
                {
                    identity.OnStopLocalPlayer();
                }
                identity.OnStopClient();
                identity.isOwned = false;
                identity.NotifyAuthority();
                NetworkClient.spawned.Remove(identity.netId);
            }
            identity.OnStopServer();
            if (destroyGameObject)
            {
                identity.destroyCalled = true;
                UnityEngine.Object.Destroy(identity.gameObject);
            }
        }

        public static void Shutdown()
        {
            if (active)
            {
                foreach (NetworkConnectionToClient conn in new List<NetworkConnectionToClient>(connections.Values))
                {
                    connections.Remove(conn.connectionId);
                    conn.Disconnect();
                    OnDisconnected(conn);
                }
                foreach (NetworkIdentity identity in new List<NetworkIdentity>(spawned.Values))
                {
                    if (identity != null)
                    {
                        DestroyObject(identity, true);
                    }
                }
                if (Transport.active != null)
                {
                    Transport.active.ServerStop();
                    Transport.active.OnServerConnected = null;
                    Transport.active.OnServerDataReceived = null;
                    Transport.active.OnServerDisconnected = null;
                }
            }
            active = false;
            isLoadingScene = false;
            connections.Clear();
            spawned.Clear();
            handlers.Clear();
            pending.Clear();
            localConnection = null;
            OnConnectedEvent = null;
            OnDisconnectedEvent = null;
        }
    }
}
