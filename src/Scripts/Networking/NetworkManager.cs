/*
 * Runs the game's multiplayer session on top of Mirror's NetworkManager, with a Steam transport
 * for online play and a default transport treated as LAN. The server keeps a turn-ordered list of
 * connected players. It inserts joining or reconnecting players at their saved slot, gives each a
 * free colour, and removes disconnecting players, moving the shared turn index in GameNetworking
 * to match. Clients keep a separate list of player data records that replicated updates overwrite.
 * Scene changes load through addressables: ServerChangeScene or OnClientChangeScene starts the
 * load and sets isLoadingScene, and LateUpdate polls it until Mirror's FinishLoadScene can run.
 * Other systems follow these events through the public Action fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Mirror;
using DG.Tweening;
using Mirror.FizzySteam;

using TerraScape.Gameplay;
using TerraScape.UI;
using TerraScape.Utilities;
using TerraScape.Objectives;
using TerraScape.Configs;
using TerraScape.Settings;

using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using MyBox;

namespace TerraScape.Networking
{
    public class NetworkManager : Mirror.NetworkManager
    {
        /// <summary>
        /// Exposed through UriSheme.
        /// </summary>
        [SerializeField] string uriSheme = "tcp4://";

        /// <summary>
        /// Singleton reference set by the first instance to run Awake; static code such as
        /// RemovePlayerById reads player counts through it.
        /// </summary>
        public static NetworkManager _networkManager { get; internal set; }

        /// <summary>
        /// One of the two transports swapped in by UseSteamworksTransport; comparing the active
        /// transport with this field is what decides isLanGame.
        /// </summary>
        [SerializeField] private FizzySteamworks steamworksTransport;
        [SerializeField] private Transport defaultTransport;

        /// <summary>
        /// Set on the server to the host's own player object when it is added in OnServerAddPlayer.
        /// </summary>
        public NetworkPlayer localPlayer;
        public NetworkPlayer hostPlayer;

        public string UriSheme { get { return uriSheme; } }

        /// <summary>
        /// Carries the full lobby setup in one call, ending with the list of basic player data.
        /// </summary>
        public Action<MapSize, MapShape, LandscapeType, string, int, GameMode, MultiplayerTargetScoreType, MultiplayerGameSpeedType, bool, List<BasicPlayerData>> onGameDataUpdated;
        
        public Action<GameData> onLoadedGameDataSet;
        public Action<NetworkPlayer> onClientLoadedGameDataSet;

        public Action<NetworkPlayer> onLocalPlayerConnected;
        public Action<NetworkPlayer> onPlayerConnected;

        public Action<NetworkPlayer> onServerLocalPlayerStarted;
        public Action<NetworkPlayer> onPlayerStarted;
        public Action<NetworkPlayer> onPlayerStopped;

        public Action<NetworkPlayer> onClientPlayerDisconnected;

        public Action<List<NetworkPlayer>> onPlayerListChanged;

        public Action<NetworkPlayer.NetworkPlayerData> onPlayerDataChanged;
        public Action<NetworkPlayer.NetworkPlayerData> onClientPlayerDataChanged;

        public Action onServerReady;

        /// <summary>
        /// Static handle shared by the server and client scene-load paths; UpdateScene polls its
        /// IsDone while isLoadingScene is set.
        /// </summary>
        public static AsyncOperationHandle<SceneInstance> loadingAdressableSceneAsync;

        /// <summary>
        /// Client-side copy of every player's data, replaced wholesale by SetAllPlayerDatas and
        /// updated one record at a time by OnClientPlayerDataChanged.
        /// </summary>
        List<NetworkPlayer.NetworkPlayerData> allPlayerDatas = new List<NetworkPlayer.NetworkPlayerData>();
        public List<NetworkPlayer.NetworkPlayerData> AllPlayerDatas { get { return allPlayerDatas; } }

        /// <summary>
        /// Server-side list whose order is the turn order; GameNetworking.currentTurnPlayerIndex
        /// indexes into it, so inserts and removals must keep that index in step.
        /// </summary>
        public List<NetworkPlayer> connectedPlayers = new List<NetworkPlayer>();

        public int connectedPlayersCount { get { return connectedPlayers.Count; } }
        /// <summary>
        /// Any transport other than the Steam one counts as LAN, including the default transport.
        /// </summary>
        public bool isLanGame
        {
            get
            {
                return transport != steamworksTransport;
            }
        }

        /// <summary>
        /// Write-only switch; it also sets Transport.active so Mirror's static layer uses the same
        /// transport, so it has to be set before a host or client is started.
        /// </summary>
        public bool UseSteamworksTransport
        {
            set
            {
                if (value) transport = steamworksTransport;
                else transport = defaultTransport;
                Transport.active = transport;
            }
        }

        public override void Awake()
        {
            // A second manager does not replace the singleton; it keeps pointing at the first one.
            if (_networkManager == null) _networkManager = this;

            base.Awake();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            // Drops subscribers so that listeners from destroyed scene objects are not held by
            // this instance.
            onLocalPlayerConnected = null;
            onPlayerConnected = null;
            onServerLocalPlayerStarted = null;
            onServerReady = null;
            onPlayerDataChanged = null;
        }

        /// <summary>
        /// Replaces the base LateUpdate with a per-frame poll of the pending addressable scene
        /// load.
        /// </summary>
        public override void LateUpdate()
        {
            UpdateScene();
        }

        [Client]
        public void SetAllPlayerDatas(List<NetworkPlayer.NetworkPlayerData> allPlayerDatas)
        {
            // Copies into a new list, so later changes to the caller's list do not affect this
            // one; the elements are structs, so each record is copied too.
            this.allPlayerDatas = new List<NetworkPlayer.NetworkPlayerData>(allPlayerDatas);
        }

        /// <summary>
        /// Linear scan that returns the first record with a matching id, or null when none matches,
        /// which is why the return type is nullable.
        /// </summary>
        [Client]
        public NetworkPlayer.NetworkPlayerData? GetPlayerDataById(string playerId)
        {
            for (int i = 0; i < allPlayerDatas.Count; i++)
            {
                if (allPlayerDatas[i].playerId == playerId) return allPlayerDatas[i];
            }

            return null;
        }

        /// <summary>
        /// Returns the first connected player whose id matches, or null.
        /// </summary>
        [Server]
        public NetworkPlayer GetPlayerById(string id)
        {
            Debug.LogFormat("NETWORK MANAGER: GetPlayerById {0} (current connected: {1})", id, connectedPlayers.Count);
            foreach (NetworkPlayer player in connectedPlayers)
            {
                if (player.GetPlayerId().Equals(id))
                {
                    Debug.LogFormat("NETWORK MANAGER: player name: {0}", player.playerData.displayName);
                    return player;
                }
            }

            return null;
        }

        /// <summary>
        /// Removes the first player with this id and then always broadcasts the player list, even
        /// when the id was not found.
        /// </summary>
        [Server]
        public void RemovePlayerById(string id)
        {
            Debug.LogFormat("NETWORK MANAGER: RemovePlayerById {0} (current connected: {1})", id, connectedPlayers.Count);
            int removeItem = -1;
            for (int i = 0; i < connectedPlayers.Count; i++)
            {
                if (connectedPlayers[i].GetPlayerId().Equals(id))
                {
                    removeItem = i;
                    break;
                }
            }

            if(removeItem != -1)
            {
                NetworkPlayer player = connectedPlayers[removeItem];
                // Taken for any player that is not both server-side and local; the other branch
                // only unlists the player and leaves its object in place.
                if (!player.isServer || !player.isLocalPlayer)
                {
                    // With no gameplay networking running, for example in the lobby, the player is
                    // simply despawned with no turn bookkeeping.
                    if (GameNetworking.networking == null)
                    {
                        try
                        {
                            Debug.LogFormat("NETWORK MANAGER: remove player {0} ({1})", player.playerData.displayName, removeItem);
                            // If Mirror's removal throws, the object is destroyed directly so the
                            // list entry is not left pointing at a live object.
                            NetworkServer.RemovePlayerForConnection(player.connectionToServer, true);
                        }
                        catch (Exception)
                        {
                            Destroy(connectedPlayers[removeItem].gameObject);
                        }

                        connectedPlayers.RemoveAt(removeItem);
                    }
                    else
                    {
                        // Noted before removal, because afterwards the index refers to a different
                        // player.
                        bool startNextTurn = false;
                        if (GameNetworking.networking.currentTurnPlayerIndex == removeItem) startNextTurn = true;

                        bool startStopRoutine = true;
                        // In a Steam lobby the server may hold the slot open for a reconnect; in
                        // that case the turn index is left alone.
                        if (!isLanGame && Terrascape.Steamworks.SteamLobby.steamLobbyId != Steamworks.CSteamID.Nil)
                        {
                            startStopRoutine = OnPlayerDisconnectedUnexpectedly(player.GetPlayerSteamId());
                        }

                        try
                        {
                            Debug.LogFormat("NETWORK MANAGER: remove player {0} ({1})", player.playerData.displayName, removeItem);
                            NetworkServer.RemovePlayerForConnection(player.connectionToServer, true);
                        }
                        catch (Exception)
                        {
                            Destroy(connectedPlayers[removeItem].gameObject);
                        }

                        connectedPlayers.RemoveAt(removeItem);

                        if (startStopRoutine)
                        {
                            Debug.LogFormat("NETWORK MANAGER: start next turn");
                            if (startNextTurn && _networkManager.connectedPlayersCount > 0)
                            {
                                // Hands the turn to whoever now occupies the removed slot,
                                // wrapping to the start. With three players and index 2 removed, 2
                                // % 2 = 0 gives the turn to the first player.
                                int currentTurnPlayerIndex = removeItem % _networkManager.connectedPlayersCount;

                                GameNetworking.networking.StartPlayersTurn(player, currentTurnPlayerIndex);
                            }
                            else if (GameNetworking.networking.currentTurnPlayerIndex > removeItem)
                            {
                                // Shifts the index down so it still points at the same player:
                                // current 2, player 0 removed, index becomes 1.
                                GameNetworking.networking.currentTurnPlayerIndex--;
                            }
                        }
                    }
                }
                else
                {
                    Debug.LogFormat("NETWORK MANAGER: remove player {0} ({1})", player.playerData.displayName, removeItem);

                    connectedPlayers.RemoveAt(removeItem);
                }
            }

            onPlayerListChanged?.Invoke(connectedPlayers);

            // Each remaining player receives the updated list through its RPC.
            foreach (NetworkPlayer player in connectedPlayers)
            {
                player.RpcUpdatePlayersList(connectedPlayers);
            }
        }

        [Server]
        public void RemoveAllPlayers()
        {
            Debug.LogFormat("NETWORK MANAGER: RemoveAllPlayers (current connected: {0})", connectedPlayers.Count);
            foreach(NetworkPlayer player in connectedPlayers)
            {
                Debug.LogFormat("NETWORK MANAGER: remove player name: {0}", player.playerData.displayName);
                Destroy(player.gameObject);
            }

            connectedPlayers.Clear();

            onPlayerListChanged?.Invoke(connectedPlayers);
        }

        /// <summary>
        /// Subscribed to each server-side player in OnServerAddPlayer; it only logs.
        /// </summary>
        void OnPlayerDataChanged(NetworkPlayer.NetworkPlayerData playerData)
        {
            Debug.LogFormat("NETWORK MANAGER: OnPlayerDataChanged [displayName = {0}, playerName = {1}, playerId = {2}]", playerData.displayName, playerData.playerName, playerData.playerId);
        }

        /// <summary>
        /// Upserts by id: any existing record with the same playerId is removed and the new one is
        /// appended, so duplicates collapse and the updated player moves to the end.
        /// </summary>
        public void OnClientPlayerDataChanged(NetworkPlayer.NetworkPlayerData playerData)
        {
            Debug.LogFormat("NETWORK MANAGER: OnPlayerDataChanged [displayName = {0}, playerName = {1}, playerId = {2}]", playerData.displayName, playerData.playerName, playerData.playerId);
            allPlayerDatas.RemoveAll(data => data.playerId == playerData.playerId);
            allPlayerDatas.Add(playerData);
            onClientPlayerDataChanged?.Invoke(playerData);
        }

        [Server]
        public bool OnPlayerDisconnectedUnexpectedly(ulong steamId)
        {
            Debug.LogFormat("NETWORK MANAGER: OnPlayerDisconnectedUnexpectedly ({0})", steamId);
            
            if (Game.currentGame != null && GameData.loadedData != null && GameData.loadedData.IsCurrentGameModeMultiplayer() && NetworkClient.active)
            {
                // Refreshes the saved game data before its players are scanned.
                GameData.loadedData.GetData();
                Debug.LogFormat("NETWORK MANAGER: OnPlayerDisconnectedUnexpectedly - get data");

                foreach (PlayerData playerData in GameData.loadedData.players)
                {
                    Debug.LogFormat("NETWORK MANAGER: player {0} game over: {1}", playerData.steamName, playerData.gameOverState);

                    // Players already out through MPGameOver or MPMapFull are not waited for.
                    if (steamId.Equals(playerData.steamId) && playerData.gameOverState != GameOverState.MPGameOver && playerData.gameOverState != GameOverState.MPMapFull)
                    {
                        // In co-op any remaining state qualifies; in other modes a player in
                        // MPCannotBuild is not waited for.
                        if (GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop || playerData.gameOverState != GameOverState.MPCannotBuild)
                        {
                            Debug.LogFormat("NETWORK MANAGER: OnPlayerDisconnectedUnexpectedly - try to adjust steam lobby");
                            GameNetworking.networking.SetPlayerDisconnected(playerData.playerId, playerData.steamId);
                            Terrascape.Steamworks.SteamLobby.OnWaitingForReconnectStarted(playerData.steamId);
                            // Stops at the first matching player, after marking them disconnected
                            // and opening the lobby's reconnect wait.
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        [Server]
        private void OnPlayerStartedReconnect(string playerId, ulong steamId, string steamName)
        {
            GameNetworking.networking.OnPlayerStartedReconnect(playerId, steamId, steamName);
        }

        [Server]
        public void OnPlayerReconnected(ulong steamId)
        {
            Terrascape.Steamworks.SteamLobby.OnWaitingForReconnectEnded(steamId);
        }

        [Server]
        public void OnWaitingForReconnectCancelled()
        {
            Terrascape.Steamworks.SteamLobby.OnWaitingForReconnectCancelled();
        }

        #region Start & Stop callbacks
        /// <summary>
        /// Stops the host when this process both serves and is connected, otherwise the client if
        /// connected; it does nothing when the manager is disabled or neither is active.
        /// </summary>
        public void Stop()
        {
            Debug.Log("NETWORK MANAGER: Stop");

            if (_networkManager.isActiveAndEnabled)
            {
                // stop host if host mode
                if (NetworkServer.active && NetworkClient.isConnected)
                {
                    Debug.Log("NETWORK MANAGER: StopHost");
                    StopHost();
                }
                // stop client if client-only
                else if (NetworkClient.isConnected)
                {
                    Debug.Log("NETWORK MANAGER: StopClient");
                    StopClient();
                }
            }
        }

        /// <summary>
        /// This is called when a host is started.
        /// </summary>
        public override void OnStartHost()
        {
            Debug.LogFormat("NETWORK MANAGER: OnStartHost");
            
            base.OnStartHost();
        }

        /// <summary>
        /// This is called when a server is started - including when a host is started.
        /// </summary>
        public override void OnStartServer()
        {
            Debug.LogFormat("NETWORK MANAGER: OnStartServer");

            base.OnStartServer();
        }

        /// <summary>
        /// This is called when a new client is connected to the server.
        /// </summary>
        /// <param name="conn">The new connection.</param>
        public override void OnServerConnect(NetworkConnectionToClient conn)
        {
            Debug.LogFormat("NETWORK MANAGER: OnServerConnect [connId={0}]", conn.connectionId);


            base.OnServerConnect(conn);
        }

        /// <summary>
        /// This is called when a client disconnects.
        /// <para>This is called on the server when any client disconnects.</para>
        /// </summary>
        /// <param name="conn">The connection of the client that disconnected.</param>
        public override void OnServerDisconnect(NetworkConnectionToClient conn)
        {
            Debug.LogFormat("NETWORK MANAGER: OnServerDisconnect [connId={0}]", conn.connectionId);
            if (conn != null)
            {
                foreach (NetworkPlayer player in connectedPlayers)
                {
                    if (player != null && player.isClientOnly && conn != null && player.connectionToServer != null && player.connectionToServer.connectionId.Equals(conn.connectionId))
                    {
                        Debug.LogFormat("NETWORK MANAGER: remove player name {0}", player.playerData.displayName);
                        RemovePlayerById(player.GetPlayerId());
                        break;
                    }
                }

                base.OnServerDisconnect(conn);
            }
        }

        /// <summary>
        /// Called on the server when a client adds a new player with ClientScene.AddPlayer.
        /// <para>The default implementation for this function creates a new player object from the playerPrefab.</para>
        /// </summary>
        /// <param name="conn">Connection from client.</param>
        public override void OnServerAddPlayer(NetworkConnectionToClient conn)
        {
            Debug.LogFormat("NETWORK MANAGER: OnServerAddPlayer [connId={0}]", conn.connectionId);

            bool isJoiningReconnectinPlayer = false;
            bool joiningLoadedGame = false;

            string clientAddress = null;
            // Reconnects apply only on Steam, for remote connections (Mirror uses id 0 for the
            // host's local connection), and while a started game is paused.
            if (!isLanGame && conn.connectionId != 0 && GameNetworking.networking != null && GameNetworking.networking.GameStarted && GameNetworking.networking.GamePaused)
            {
                try
                {
                    // On the Steam transport the client address is parsed as a Steam id below; if
                    // the lookup throws, the flags stay false and the client is handled as a new
                    // player.
                    clientAddress = transport.ServerGetClientAddress(conn.connectionId);

                    if (!string.IsNullOrEmpty(clientAddress))
                    {
                        isJoiningReconnectinPlayer = true;
                    }
                }
                catch (Exception) { }
            }
            else if (!isLanGame && conn.connectionId != 0 && GameData.loadedData.isLoadedData)
            {
                try
                {
                    clientAddress = transport.ServerGetClientAddress(conn.connectionId);

                    if (!string.IsNullOrEmpty(clientAddress))
                    {
                        joiningLoadedGame = true;
                    }
                }
                catch (Exception) { }
            }

            Debug.LogFormat("NETWORK MANAGER: OnServerAddPlayer [connId={0}; clientAdress={1}]", conn.connectionId, clientAddress);

            bool isHost = false;
            // Defaults for a new player: the connection id becomes the player id, and the player
            // goes at the end of the list.
            string playerId = conn.connectionId.ToString();
            int insertPosition = connectedPlayers.Count;

            // Color
            int colorIndex = 0;

            // The object is spawned and owned before matching, so newPlayer exists for
            // initialisation and the loaded-data RPC.
            GameObject playerObj = Instantiate(playerPrefab);

            NetworkServer.AddPlayerForConnection(conn, playerObj);
            NetworkPlayer newPlayer = playerObj.GetComponent<NetworkPlayer>();

            List<PlayerData> players = GameData.loadedData.GetPlayers();

            // Search for existing player
            if (isJoiningReconnectinPlayer)
            {
                Debug.LogFormat("NETWORK MANAGER: Try init reconnecting player [connId={0}; clientAdress={1}]", conn.connectionId, clientAddress);

                isJoiningReconnectinPlayer = false;

                // The loop does not break, so if several saved entries match, the last one sets
                // the id and slot.
                ulong steamId = ulong.Parse(clientAddress);

                for (int i = 0; i < players.Count; i++)
                {
                    if (players[i].steamId == steamId && players[i].gameOverState != GameOverState.MPGameOver)
                    {
                        // Rejects players in MPCannotBuild only in versus mode.
                        if (GameData.loadedData.GetCurrentGameMode() != GameMode.MultiplayerVS || players[i].gameOverState != GameOverState.MPCannotBuild)
                        {
                            playerId = players[i].playerId;
                            insertPosition = i;

                            newPlayer.Initialize(players[i]);

                            Debug.LogFormat("NETWORK MANAGER: SetLoadedGameData: {0}", JsonUtility.ToJson(GameData.loadedData));
                            // Sends the whole saved game to the rejoining client so it can rebuild
                            // state.
                            newPlayer.RpcSetLoadedGameData(GameData.loadedData, isLoadedData: true);

                            OnPlayerStartedReconnect(players[i].playerId, players[i].steamId, players[i].steamName);

                            isJoiningReconnectinPlayer = true;
                        }
                    }
                }

                // When no saved player matches, the spawned object is removed and the method
                // returns before the player is listed.
                if (!isJoiningReconnectinPlayer)
                {
                    // Remove playerObj if steamId was not found
                    RemovePlayerById(playerId);
                    NetworkServer.RemovePlayerForConnection(conn, true);
                    return;
                }
            }
            else if (joiningLoadedGame)
            {
                Debug.LogFormat("NETWORK MANAGER: Joining a loaded game [connId={0}; clientAdress={1}]", conn.connectionId, clientAddress);

                joiningLoadedGame = false;

                // Matches the same way as a reconnect but only takes the saved id and slot;
                // initialising and sending data happen elsewhere.
                ulong steamId = ulong.Parse(clientAddress);

                for (int i = 0; i < players.Count; i++)
                {
                    if (players[i].steamId == steamId && players[i].gameOverState != GameOverState.MPGameOver)
                    {
                        if (GameData.loadedData.GetCurrentGameMode() != GameMode.MultiplayerVS || players[i].gameOverState != GameOverState.MPCannotBuild)
                        {
                            playerId = players[i].playerId;
                            insertPosition = i;

                            joiningLoadedGame = true;
                        }
                    }
                }

                // Unlike the reconnect branch there is no return here, so execution continues with
                // the default id and end position.
                if (!joiningLoadedGame)
                {
                    // Remove playerObj if steamId was not found
                    RemovePlayerById(playerId);
                }
            }


            // Adjusts the slot when a returning player belongs at index 2 while exactly two
            // players are connected. With saved order A,B,C,D and A,D connected, C gets slot 2.
            // D's saved index 3 is after it, so C goes to index 1 instead, giving A,C,D.
            if ((isJoiningReconnectinPlayer || joiningLoadedGame) && insertPosition == 2)
            {
                if (connectedPlayers.Count == 2)
                { // is last player joining and syncedPlayers is 2

                    for (int i = 0; i < players.Count; i++)
                    {
                        if (players[i].steamId == connectedPlayers[connectedPlayers.Count - 1].GetPlayerSteamId())
                        {
                            if (i > insertPosition)
                            {
                                insertPosition = connectedPlayers.Count - 1;
                            }

                            break;
                        }
                    }
                }
            }

            // Starts with every colour index and removes each one already worn by a connected
            // player.
            List<int> availablePlayerColors = new List<int>();
            for (int i = 0; i < playerColors.Length; i++)
            {
                availablePlayerColors.Add(i);
            }

            for (int i = 0; i < connectedPlayers.Count; i++)
            {
                for (int j = 0; j < playerColors.Length; j++)
                {
                    if (connectedPlayers[i].playerData.playerColor == playerColors[j])
                    {
                        if (!availablePlayerColors.Contains(j)) break;
                        else
                        {
                            availablePlayerColors.Remove(j);
                            break;
                        }
                    }
                }
            }

            // The lowest free index wins: with colours 0 and 2 taken, 1 is chosen. If all are
            // taken, index 0 is reused, so playerColors must have at least one entry.
            if (availablePlayerColors.Count > 0) colorIndex = availablePlayerColors[0];

            playerObj.name = $"{playerPrefab.name} [connId={conn.connectionId}], playerId={playerId}";
            // A saved slot can exceed the current count, for example saved index 3 with one player
            // connected, so it is clamped to a valid Insert position of 1.
            insertPosition = Mathf.Min(insertPosition, connectedPlayers.Count);
            connectedPlayers.Insert(insertPosition, newPlayer);
            newPlayer.onPlayerDataChanged += OnPlayerDataChanged;
            newPlayer.onClientStopped += OnClientStopped;
            // Removing before adding keeps the handler from being attached twice. These add
            // whatever handlers the manager's delegates hold right now, so handlers subscribed
            // later are not passed on to this player.
            newPlayer.onClientStarted -= onPlayerStarted;
            newPlayer.onClientStarted += onPlayerStarted;
            newPlayer.onPlayerListChanged -= onPlayerListChanged;
            newPlayer.onPlayerListChanged += onPlayerListChanged;

            // On the server only the host's own player is local, so this marks the host.
            if (newPlayer.isLocalPlayer)
            {
                NetworkManager._networkManager.localPlayer = newPlayer;
                isHost = true;

                newPlayer.onLocalPlayerStarted -= onServerLocalPlayerStarted;
                newPlayer.onLocalPlayerStarted += onServerLocalPlayerStarted;

                onLocalPlayerConnected?.Invoke(newPlayer);
            }

            // The id, host flag and colour are set after insertion and pushed through the player's
            // change handler so they replicate.
            newPlayer.playerData.playerId = playerId;
            newPlayer.playerData.isHost = isHost;
            newPlayer.playerData.playerColor = playerColors[colorIndex];
            newPlayer.OnPlayerDataChanged(newPlayer.playerData);

            if (!isHost)
            {
                // Remote players receive the host's completed unlock objectives.
                newPlayer.NetworkhostMetaUnlockedObjectives = MetaProgression.GetCompletedObjectivesByType(ObjectiveType.Unlock);
            }

            // Listeners are notified only after the list and player data are final.
            onPlayerConnected?.Invoke(newPlayer);
            
            onPlayerListChanged?.Invoke(connectedPlayers);
        }

        /// <summary>
        /// Called on the server when a client is ready.
        /// <para>The default implementation of this function calls NetworkServer.SpawnObjects() to spawn all objects on the server using the NetworkIdentity component.</para>
        /// </summary>
        /// <param name="conn">Connection from the client.</param>
        public override void OnServerReady(NetworkConnectionToClient conn)
        {
            Debug.LogFormat("NETWORK MANAGER: OnServerReady [connId={0}]", conn.connectionId);

            base.OnServerReady(conn);

            // Fires after Mirror has marked the connection ready, for every client including the
            // host.
            onServerReady?.Invoke();
        }

        /// <summary>
        /// This is called when a host is stopped.
        /// <para>Sends every remote client back to the main menu scene.</para>
        /// </summary>
        public override void OnStopHost()
        {
            // Remote clients are told to load the main menu; the host's own player is skipped.
            foreach (NetworkPlayer player in connectedPlayers)
            {
                if (!player.isServer)
                    player.RpcLoadScene(SceneLoader.Scene.MainMenu);
            }
        }

        /// <summary>
        /// This is called when a client is started.
        /// </summary>
        public override void OnStartClient()
        {
            Debug.LogFormat("NETWORK MANAGER: OnStartClient");
            base.OnStartClient();
        }

        /// <summary>
        /// This is called when a client is connected to the server.
        /// </summary>
        public override void OnClientConnect()
        {
            Debug.LogFormat("NETWORK MANAGER: OnClientConnect");
            base.OnClientConnect();
        }

        /// <summary>
        /// This is called when a client disconnects from a server.
        /// </summary>
        public override void OnClientDisconnect()
        {
            Debug.LogFormat("NETWORK MANAGER: OnClientDisconnect");
            
            // Only a pure client that still counts as connected is sent to the main menu; the host
            // handles its own shutdown.
            if (!NetworkClient.activeHost && NetworkClient.isConnected)
            {
                Debug.LogFormat("NETWORK MANAGER: -> OpenMainMenu");

                GameManager.OpenMainMenu();
            }

            base.OnClientDisconnect();
        }

        /// <summary>
        /// This is called when a client is stopped.
        /// </summary>
        public void OnClientStopped(NetworkPlayer player)
        {
            Debug.LogFormat("NETWORK MANAGER: OnClientStopped [displayName = {0}, playerId = {1}]", player.playerData.displayName, player.playerData.playerId);
            
            onPlayerStopped?.Invoke(player);
        }

        #endregion

        #region Scene Management

        /// <summary>
        /// Loading a scene is frame delayed
        /// </summary>
        bool isLoadingScene;

        /// <summary>
        /// Runs Mirror's FinishLoadScene once the addressable load reports done; the finally clears
        /// the flag even if finishing throws, so it is not retried every frame.
        /// </summary>
        void UpdateScene()
        {
            if (isLoadingScene && loadingAdressableSceneAsync.IsDone)
            {
                try
                {
                    base.FinishLoadScene();
                }
                finally
                {
                    isLoadingScene = false;
                }
            }
        }

        /// <summary>
        /// Called on server when transitioning to a new scene.
        /// <para>Scene changes can happen for any number of reasons. These include:</para>
        /// <para>-Network Manager is configured to load a scene on start</para>
        /// <para>-A Scene Controller in the scene calls ChangeScene</para>
        /// </summary>
        /// <param name="newSceneName">Name of the scene that's about to be loaded</param>
        public override void ServerChangeScene(string newSceneName)
        {
            if (string.IsNullOrWhiteSpace(newSceneName))
            {
                Debug.LogError("ServerChangeScene empty scene name");
                return;
            }

            // Only a repeat request for the scene already loading is rejected; a different scene
            // can replace it.
            if (NetworkServer.isLoadingScene && newSceneName == networkSceneName)
            {
                Debug.LogError("Scene change is already in progress for " + newSceneName);
                return;
            }

            // Let server prepare for scene change
            NetworkServer.SetAllClientsNotReady();
            networkSceneName = newSceneName;

            // Call virtual function
            OnServerChangeScene(newSceneName);

            // Suspend the server's transport while changing scenes
            // It will be re-enabled in FinishLoadScene.
            NetworkServer.isLoadingScene = true;

            // Start the async load. If you have a loading screen, "await" it here to
            // get progress events and delay completion until the scene has fully loaded.
            loadingAdressableSceneAsync = SceneLoader.LoadAddressableSceneStatic(SceneLoader.GetSceneByName(newSceneName));

            // Set this var after starting the async load operation to make sure the
            // previous scene remains active until loadingSceneAsync is complete.
            isLoadingScene = true;

            if (NetworkServer.active)
            {
                // Notify all clients about the new scene.
                // Do this after starting the async load so that the server can consider
                // itself as not ready to prevent spawning objects while changing scenes.
                NetworkServer.SendToAll(new SceneMessage { sceneName = newSceneName, customHandling = true });
            }

            // Spawn positions belong to the old scene and are reset for the new one.
            startPositionIndex = 0;
            startPositions.Clear();
        }

        /// <summary>
        /// Called from ClientChangeScene immediately before SceneManager.LoadSceneAsync is executed
        /// <para>This allows client to do work / cleanup / prep before the scene changes.</para>
        /// </summary>
        /// <param name="newSceneName">Name of the scene that's about to be loaded</param>
        public override void OnClientChangeScene(string newSceneName, SceneOperation sceneOperation, bool customHandling)
        {
            if (!NetworkClient.activeHost && NetworkClient.isConnected)
            {
                if (customHandling)
                {
                    SceneLoader.Scene newScene = SceneLoader.GetSceneByName(newSceneName);

                    if(newScene == SceneLoader.Scene.MainMenu)
                    { // Check if the scene is already loaded
                        // A main menu that is already loaded is not reloaded, and the early return
                        // also skips the base call.
                        if (SceneLoader.IsSceneLoaded(newScene)) return;
                    }

                    OverlayPanel overlay = FindObjectOfType<OverlayPanel>();
                    // Started after the fade-in finishes when an overlay exists; the flag is set
                    // inside it, so UpdateScene starts polling only once this load has begun.
                    System.Action loadingFunction = () =>
                    {
                        if (SceneLoader.GetSceneByName(newSceneName) == SceneLoader.Scene.Game)
                            GameManager.TryShowLoadingScreen();

                        // Start loading the final scene asynchronously
                        loadingAdressableSceneAsync = SceneLoader.LoadAddressableSceneStatic(newScene);

                        isLoadingScene = true;
                    };

                    if (overlay != null)
                    {
                        overlay.StartFadeIn(loadingFunction);
                    }
                    else
                    {
                        loadingFunction();
                    }
                }
                else
                {
                    // Without custom handling only visuals are prepared and the base class
                    // performs the load.
                    OverlayPanel overlay = FindObjectOfType<OverlayPanel>();
                    if (overlay != null)
                    {
                        overlay.StartFadeIn(null);
                    }

                    if (SceneLoader.GetSceneByName(newSceneName) == SceneLoader.Scene.Game)
                        GameManager.TryShowLoadingScreen();
                }
            }

            base.OnClientChangeScene(newSceneName, sceneOperation, customHandling);
        }

        /// <summary>
        /// Called on the client when a scene is completed finished loading, when the server tells clients to change scenes.
        /// <para>Scene changes can cause player objects to be destroyed. The default implementation of OnClientSceneChanged in the NetworkManager is to add a player object for the connection if no player object exists.</para>
        /// </summary>
        public override void OnClientSceneChanged()
        {
            base.OnClientSceneChanged();
            // ready now in the game's scene: the list of players asked for as the game started (before the server took this client as ready) is asked again
            if (localPlayer != null && Game.currentGame != null) localPlayer.UpdatePlayersList();
        }

        #endregion

        #region Player Color

        /// <summary>
        /// Colour palette indexed by the colour index chosen in OnServerAddPlayer; players' colours
        /// are matched against it by value to find which ones are taken.
        /// </summary>
        [SerializeField]
        public Color[] playerColors;

        #endregion
    }
}
