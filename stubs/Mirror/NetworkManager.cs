// Stand-in for Mirror's NetworkManager (Mirror networking): starts and stops host, client and server, adds players and runs the virtual callbacks.
using System;
using System.Collections.Generic;
using kcp2k;
using UnityEngine;

namespace Mirror
{
    public enum NetworkManagerMode
    {
        Offline,
        ServerOnly,
        ClientOnly,
        Host
    }

    public class NetworkManager : MonoBehaviour
    {
        public bool dontDestroyOnLoad = true;
        public bool autoCreatePlayer = true;
        public string networkAddress = "localhost";
        public int maxConnections = 100;
        public Transport transport;
        public GameObject playerPrefab;

        public static List<Transform> startPositions = new List<Transform>();
        public static int startPositionIndex;

        private bool clientStopping;

        public static NetworkManager singleton { get; internal set; }
        public static string networkSceneName { get; protected set; } = "";

        public NetworkManagerMode mode { get; private set; }

        public bool isNetworkActive
        {
            get { return NetworkServer.active || NetworkClient.active; }
        }

        public virtual void Awake()
        {
            if (singleton != null && !ReferenceEquals(singleton, this) && dontDestroyOnLoad)
            {
                Debug.LogWarning("Multiple NetworkManagers detected in the scene. Only one NetworkManager can exist at a time. The duplicate NetworkManager will be destroyed.");
                Destroy(gameObject);
                return;
            }
            singleton = this;
            if (dontDestroyOnLoad)
            {
                DontDestroyOnLoad(gameObject);
            }
            if (transport == null)
            {
                transport = GetComponent<Transport>();
                if (transport == null)
                {
                    transport = gameObject.AddComponent<KcpTransport>();
                }
            }
            Transport.active = transport;
        }

        public virtual void LateUpdate()
        {
        }

        public virtual void OnApplicationQuit()
        {
            // the connections close once every object has handled the quit, so that what saves on quit still finds its player
            Application.quitting -= StopOnQuit;
            Application.quitting += StopOnQuit;
        }

        private void StopOnQuit()
        {
            Application.quitting -= StopOnQuit;
            if (NetworkClient.isConnected)
            {
                StopClient();
            }
            if (NetworkServer.active)
            {
                StopServer();
            }
        }

        public virtual void OnDestroy()
        {
            if (ReferenceEquals(singleton, this))
            {
                singleton = null;
            }
        }

        private void RegisterPlayerPrefab()
        {
            if (playerPrefab != null)
            {
                NetworkClient.RegisterPrefab(playerPrefab);
            }
        }

        private void SetupServer()
        {
            NetworkServer.Listen(maxConnections);
            NetworkServer.OnConnectedEvent = OnServerConnectInternal;
            NetworkServer.OnDisconnectedEvent = OnServerDisconnect;
            NetworkServer.ReplaceHandler<AddPlayerMessage>(OnServerAddPlayerInternal);
            NetworkServer.ReplaceHandler<ReadyMessage>(OnServerReadyMessageInternal);
        }

        private void RegisterClientMessages()
        {
            NetworkClient.OnConnectedEvent = OnClientConnectInternal;
            NetworkClient.OnDisconnectedEvent = OnClientDisconnectInternal;
            NetworkClient.ReplaceHandler<SceneMessage>(OnClientSceneInternal, false);
        }

        public void StartHost()
        {
            if (NetworkServer.active || NetworkClient.active)
            {
                Debug.LogWarning("Server or Client already started.");
                return;
            }
            mode = NetworkManagerMode.Host;
            RegisterPlayerPrefab();
            SetupServer();
            OnStartServer();
            OnStartHost();
            networkAddress = "localhost";
            NetworkClient.ConnectHost();
            NetworkServer.SpawnObjects();
            RegisterClientMessages();
            NetworkClient.ConnectLocalServer();
            OnStartClient();
        }

        public void StartClient()
        {
            if (NetworkServer.active || NetworkClient.active)
            {
                Debug.LogWarning("Server or Client already started.");
                return;
            }
            mode = NetworkManagerMode.ClientOnly;
            RegisterPlayerPrefab();
            NetworkClient.Connect(networkAddress);
            RegisterClientMessages();
            OnStartClient();
        }

        public void StartClient(Uri uri)
        {
            if (NetworkServer.active || NetworkClient.active)
            {
                Debug.LogWarning("Server or Client already started.");
                return;
            }
            mode = NetworkManagerMode.ClientOnly;
            networkAddress = uri.Host;
            RegisterPlayerPrefab();
            NetworkClient.Connect(uri);
            RegisterClientMessages();
            OnStartClient();
        }

        public void StopHost()
        {
            OnStopHost();
            StopClient();
            StopServer();
        }

        public void StopServer()
        {
            if (!NetworkServer.active)
            {
                return;
            }
            if (NetworkClient.activeHost)
            {
                StopClient();
            }
            OnStopServer();
            NetworkServer.Shutdown();
            mode = NetworkClient.active ? NetworkManagerMode.ClientOnly : NetworkManagerMode.Offline;
            networkSceneName = "";
            startPositionIndex = 0;
        }

        public void StopClient()
        {
            if (!NetworkClient.active || clientStopping)
            {
                return;
            }
            clientStopping = true;
            try
            {
                if (NetworkServer.activeHost)
                {
                    OnServerDisconnect(NetworkServer.localConnection);
                }
                NetworkClient.Disconnect();
                OnStopClient();
                NetworkClient.Shutdown();
            }
            finally
            {
                clientStopping = false;
            }
            mode = NetworkServer.active ? NetworkManagerMode.ServerOnly : NetworkManagerMode.Offline;
        }

        public virtual void ServerChangeScene(string newSceneName)
        {
            if (string.IsNullOrWhiteSpace(newSceneName))
            {
                Debug.LogError("ServerChangeScene empty scene name");
                return;
            }
            if (NetworkServer.isLoadingScene && newSceneName == networkSceneName)
            {
                Debug.LogError($"Scene change is already in progress for {newSceneName}");
                return;
            }
            NetworkServer.SetAllClientsNotReady();
            networkSceneName = newSceneName;
            OnServerChangeScene(newSceneName);
            NetworkServer.isLoadingScene = true;
            if (NetworkServer.active)
            {
                NetworkServer.SendToAll(new SceneMessage { sceneName = newSceneName });
            }
            startPositionIndex = 0;
            startPositions.Clear();
            FinishLoadScene();
        }

        protected void FinishLoadScene()
        {
            NetworkServer.isLoadingScene = false;
            NetworkClient.isLoadingScene = false;
            if (NetworkClient.activeHost)
            {
                NetworkLoop.Tick();
            }
            if (NetworkServer.active)
            {
                NetworkServer.SpawnObjects();
                OnServerSceneChanged(networkSceneName);
            }
            if (NetworkClient.isConnected)
            {
                OnClientSceneChanged();
            }
        }

        private void ClientChangeScene(string newSceneName, SceneOperation sceneOperation, bool customHandling)
        {
            if (string.IsNullOrWhiteSpace(newSceneName))
            {
                Debug.LogError("ClientChangeScene empty scene name");
                return;
            }
            OnClientChangeScene(newSceneName, sceneOperation, customHandling);
            if (sceneOperation == SceneOperation.Normal)
            {
                networkSceneName = newSceneName;
            }
            if (!customHandling)
            {
                NetworkClient.isLoadingScene = true;
                UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(newSceneName).completed += loaded => FinishLoadScene();
            }
        }

        public Transform GetStartPosition()
        {
            startPositions.RemoveAll(t => t == null);
            if (startPositions.Count == 0)
            {
                return null;
            }
            Transform start = startPositions[startPositionIndex % startPositions.Count];
            startPositionIndex = (startPositionIndex + 1) % startPositions.Count;
            return start;
        }

        private void OnServerConnectInternal(NetworkConnectionToClient conn)
        {
            conn.isAuthenticated = true;
            // a client that connects once the server changed scene is sent to that scene (Mirror's online scene)
            if (networkSceneName != "")
            {
                conn.Send(new SceneMessage { sceneName = networkSceneName });
            }
            OnServerConnect(conn);
        }

        private void OnServerReadyMessageInternal(NetworkConnectionToClient conn, ReadyMessage msg)
        {
            OnServerReady(conn);
        }

        private void OnServerAddPlayerInternal(NetworkConnectionToClient conn, AddPlayerMessage msg)
        {
            if (autoCreatePlayer && playerPrefab == null)
            {
                Debug.LogError("The PlayerPrefab is empty on the NetworkManager. Please setup a PlayerPrefab object.");
                return;
            }
            if (conn.identity != null)
            {
                Debug.LogError("There is already a player for this connection.");
                return;
            }
            OnServerAddPlayer(conn);
        }

        private void OnClientConnectInternal()
        {
            NetworkClient.connection.isAuthenticated = true;
            OnClientConnect();
        }

        private void OnClientDisconnectInternal()
        {
            OnClientDisconnect();
        }

        private void OnClientSceneInternal(SceneMessage msg)
        {
            if (NetworkClient.isConnected && !NetworkServer.active)
            {
                ClientChangeScene(msg.sceneName, msg.sceneOperation, msg.customHandling);
            }
        }

        public virtual void OnStartServer() { }
        public virtual void OnStopServer() { }
        public virtual void OnStartClient() { }
        public virtual void OnStopClient() { }
        public virtual void OnStartHost() { }
        public virtual void OnStopHost() { }
        public virtual void OnServerConnect(NetworkConnectionToClient conn) { }
        public virtual void OnServerChangeScene(string newSceneName) { }
        public virtual void OnServerSceneChanged(string sceneName) { }
        public virtual void OnClientChangeScene(string newSceneName, SceneOperation sceneOperation, bool customHandling) { }

        public virtual void OnServerDisconnect(NetworkConnectionToClient conn)
        {
            NetworkServer.DestroyPlayerForConnection(conn);
        }

        public virtual void OnServerReady(NetworkConnectionToClient conn)
        {
            if (conn.identity == null)
            {
                Debug.Log("Ready with no player object");
            }
            NetworkServer.SetClientReady(conn);
        }

        public virtual void OnServerAddPlayer(NetworkConnectionToClient conn)
        {
            Transform start = GetStartPosition();
            GameObject player = start != null ? Instantiate(playerPrefab, start.position, start.rotation) : Instantiate(playerPrefab);
            player.name = $"{playerPrefab.name} [connId={conn.connectionId}]";
            NetworkServer.AddPlayerForConnection(conn, player);
        }

        public virtual void OnClientConnect()
        {
            if (!NetworkClient.ready)
            {
                NetworkClient.Ready();
            }
            if (autoCreatePlayer)
            {
                NetworkClient.AddPlayer();
            }
        }

        public virtual void OnClientDisconnect()
        {
            if (mode != NetworkManagerMode.Offline)
            {
                StopClient();
            }
        }

        public virtual void OnClientSceneChanged()
        {
            if (NetworkClient.connection != null && NetworkClient.connection.isAuthenticated && !NetworkClient.connection.isReady)
            {
                NetworkClient.Ready();
            }
            if (NetworkClient.connection != null && NetworkClient.connection.isAuthenticated && autoCreatePlayer && NetworkClient.localPlayer == null)
            {
                NetworkClient.AddPlayer();
            }
        }
    }
}
