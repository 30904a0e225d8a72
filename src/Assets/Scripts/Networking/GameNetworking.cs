/*
 * Runs a turn-based multiplayer match from the host side. Each player that reports in is recorded,
 * and once the recorded count equals the number of connected players the game starts or a paused
 * game resumes. The first turn goes to the saved turn holder in a loaded game, or to the host's
 * own player in a new one. Later turns rotate past players who are finished, and a win/loss check
 * for versus and coop runs before each hand-off. A disconnect pauses the game and starts a
 * countdown ticked in Update; a reconnect resumes play, while expiry marks the absent player game
 * over. Every event log is built as a LogData and sent by RPC to all connected players.
 */
using Mirror;
using System.Collections.Generic;
using System.Linq;
using TerraScape.Audio;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Settings;
using TerraScape.UI;
using TerraScape.Utilities;
using UnityEngine;
using static TerraScape.Networking.NetworkPlayer;
using LogType = TerraScape.Gameplay.LogType;

namespace TerraScape.Networking
{
    /// <summary>
    /// Other code reaches this component through the static networking accessor. Each [Server]
    /// method first checks NetworkServer.active, and if the server is not running it logs a warning
    /// and returns without effect (false from IsMultiplayerGameOver).
    /// </summary>
    public class GameNetworking : NetworkBehaviour
    {
        //<Instance>
        private static GameNetworking _networking;
        /// <summary>
        /// Holds the first instance that ran Awake; any instance created later does not replace it.
        /// </summary>
        public static GameNetworking networking => _networking;
        //</Instance>

        //<Networking>
        public NetworkPlayer localPlayer => NetworkManager._networkManager.localPlayer;
        /// <summary>
        /// Counts come from the network manager, so they follow joins and drops without this class
        /// tracking them.
        /// </summary>
        public int connectedPlayersCount => NetworkManager._networkManager.connectedPlayersCount;
        /// <summary>
        /// Ids of players who have reported that their game started. SetPlayerGameStarted adds each
        /// id once, and SetPlayerDisconnected removes it. Its count is compared with
        /// connectedPlayers to decide when to start or resume, and OnWaitingForReconnectCancelled
        /// treats any saved player missing from it as the absent one.
        /// </summary>
        public List<string> startedGamePlayerIds = new();
        //</Networking>

        //<Game Played>
        public int currentTurnPlayerIndex = 0;
        /// <summary>
        /// Turn cap for versus mode. It starts at int.MaxValue, so the reached-max-turn test cannot
        /// pass until IsMultiplayerGameOver lowers it to a winner's turn or to the highest turn
        /// among connected players.
        /// </summary>
        private int maxPlayerTurn = int.MaxValue;
        private bool gameStarted;
        public bool GameStarted => gameStarted;
        private bool gamePaused;
        public bool GamePaused => gamePaused;
        /// <summary>
        /// Seconds left before the wait for a reconnect gives up. Each PauseGameForReconnect call,
        /// pausing or resuming, resets it to the configured value, and
        /// CheckWaitingForReconnectCountdown counts it down.
        /// </summary>
        private float waitingForReconnectCountdown;
        /// <summary>
        /// Set and cleared together with gamePaused by PauseGameForReconnect.
        /// OnPlayerStartedReconnect clears it alone, which freezes the countdown while the game
        /// stays paused.
        /// </summary>
        private bool reconnectingCountdown;
        /// <summary>
        /// Run once when the wait is cancelled and then cleared. A successful reconnect clears it
        /// without running it.
        /// </summary>
        public System.Action onWaitingForReconnectCancelledCallback;
        //</Game Played>

        #region Setup
        #region MonoBehaviour
        private void Awake()
        {
            // An object whose Awake finds an instance already set stays alive but is not reachable
            // through networking.
            if (_networking == null)
                _networking = this;
        }

        private void Start()
        {
            // Called here and publicly, so it must tolerate being run more than once.
            InitializeNetwork();
        }

        public void Update()
        {
            // Runs every frame on every peer; the method itself returns unless this is the host
            // and the game is paused and waiting.
            CheckWaitingForReconnectCountdown();
        }

        private void OnDestroy()
        {
            // Unsubscribes so the network manager stops calling OnLocalPlayerStarted on this
            // destroyed component. Removing a handler that was never added has no effect.
            NetworkManager._networkManager.onServerLocalPlayerStarted -= new System.Action<NetworkPlayer>(OnLocalPlayerStarted);
        }
        #endregion

        public void InitializeNetwork()
        {
            Debug.Log($"GAME NETWORKING: InitializeNetwork");
            // If the local player object already exists it is set up from game data now. Otherwise
            // setup waits for the manager's local-player-started event.
            if (localPlayer != null)
            {
                localPlayer.InitializePlayerFromGameData();
            }
            else
            {
                // Removing before adding keeps exactly one subscription when InitializeNetwork
                // runs more than once, so the handler cannot fire twice per event.
                NetworkManager._networkManager.onServerLocalPlayerStarted -= new System.Action<NetworkPlayer>(OnLocalPlayerStarted);
                NetworkManager._networkManager.onServerLocalPlayerStarted += new System.Action<NetworkPlayer>(OnLocalPlayerStarted);
            }

            // On the host, the remote players' objects are also set up from game data. The local
            // one is skipped because the branch above already handled it.
            if (NetworkClient.activeHost && NetworkManager._networkManager != null)
            {
                for (int i = 0; i < NetworkManager._networkManager.connectedPlayers.Count; i++)
                {
                    if (NetworkManager._networkManager.connectedPlayers[i].isLocalPlayer == false)
                    {
                        NetworkManager._networkManager.connectedPlayers[i].InitializePlayerFromGameData();
                    }
                }
            }
        }

        /// <summary>
        /// The parameter is not used; the player is read through the localPlayer property, which
        /// this.localPlayer names because the parameter has the same name.
        /// </summary>
        private void OnLocalPlayerStarted(NetworkPlayer localPlayer)
        {
            Debug.Log($"GAME NETWORKING: OnLocalPlayerStarted");
            this.localPlayer.InitializePlayerFromGameData();
        }
        #endregion

        #region Game Setup
        /// <summary>
        /// Records a player as started, logging the connection once per player. When every
        /// connected player is recorded, a game that has not started is started; a game that is
        /// started and paused resumes, with this player passed in as the reconnecter. If not
        /// everyone is recorded and the host has more than one player, each unrecorded player gets
        /// RpcRequestGameStarted. Example: 3 connected and 2 recorded sends one request to the
        /// third. If all are recorded and the game is running and not paused, nothing happens.
        /// </summary>
        [Server]
        public void SetPlayerGameStarted(NetworkPlayer player)
        {
            if (!NetworkServer.active)
            {
                Debug.LogWarning("[Server] function 'System.Void TerraScape.Networking.GameNetworking::SetPlayerGameStarted(TerraScape.Networking.NetworkPlayer)' called when server was not active");
                return;
            }
            // The Contains check keeps ids unique, so a player reporting twice cannot inflate the
            // count compared below or log a second connection message.
            if (!startedGamePlayerIds.Contains(player.GetPlayerId()))
            {
                startedGamePlayerIds.Add(player.GetPlayerId());
                if (LogPanel.instance && LogPanel.instance.isInitialized)
                {
                    AddConnectionStatusLogForAllPlayers(player.GetPlayerId(), LogPanel.instance.playerConnectedLoca);
                }
            }
            // Only the counts are compared, so the trigger is that the number of recorded ids
            // equals the number of connected players.
            if (startedGamePlayerIds.Count == NetworkManager._networkManager.connectedPlayers.Count)
            {
                /// Game first start
                if (gameStarted == false)
                {
                    Debug.Log($"GAME NETWORKING: SetPlayerGameStarted - START");
                    StartGame();
                    /// Game continue on reconnect
                }
                else if (gameStarted == true && gamePaused == true)
                {
                    Debug.Log($"GAME NETWORKING: SetPlayerGameStarted - CONTINUE");
                    ContinueGameOnReconnect(player.GetPlayerId(), player.GetPlayerSteamId());
                }
            }
            /// Host calls on all clients to start the game
            else if (NetworkClient.activeHost && connectedPlayersCount > 1)
            {
                for (int i = 0; i < connectedPlayersCount; i++)
                {
                    if (!startedGamePlayerIds.Contains(NetworkManager._networkManager.connectedPlayers[i].GetPlayerId()))
                    {
                        NetworkManager._networkManager.connectedPlayers[i].RpcRequestGameStarted();
                    }
                }
            }
        }

        /// <summary>
        /// Sets gameStarted first, then takes one of three paths: a loaded game with several
        /// players, a new game with several players, or a lone host. In the two multiplayer paths
        /// every player receives RpcOnGameStarted, the chosen player's turn starts and every other
        /// player's turn is ended on the server, so exactly one player holds the turn.
        /// </summary>
        [Server]
        public void StartGame()
        {
            if (!NetworkServer.active)
            {
                Debug.LogWarning("[Server] function 'System.Void TerraScape.Networking.GameNetworking::StartGame()' called when server was not active");
                return;
            }
            Debug.Log($"GAME NETWORKING - SERVER: StartGame (Player count: {NetworkManager._networkManager.connectedPlayers.Count})");
            gameStarted = true;

            if (connectedPlayersCount > 1)
            {
                /// Is loaded Game
                if (GameData.loadedData.isLoadedData)
                {
                    /// Find gameData player who had the turn
                    List<ulong> sortedPlayerSteamIds = new();
                    // Builds the saved players' steam ids in turn order, starting with the player
                    // saved as holding the turn. Example: saved A, B, C with B holding the turn
                    // gives [B, C, A]. If no saved player holds the turn, the list stays empty and
                    // the fallback below applies.
                    for (int i = 0; i < GameData.loadedData.players.Count; i++)
                    {
                        if (GameData.loadedData.players[i].turnData.hasTurn)
                        {
                            for (int i2 = 0; i2 < GameData.loadedData.players.Count; i2++)
                            {
                                sortedPlayerSteamIds.Add(GameData.loadedData.players[(i + i2) % GameData.loadedData.players.Count].steamId);
                            }
                            break;
                        }
                    }

                    /// Find connected player who had the last turn
                    int currentPlayerIndex = -1;
                    // Walks that rotated order and takes the first saved player who is now
                    // connected. In versus mode a player in the MPCannotBuild state is passed
                    // over; in coop anyone qualifies. Both loop conditions stop as soon as an
                    // index is set.
                    for (int i = 0; i < sortedPlayerSteamIds.Count && currentPlayerIndex == -1; i++)
                    {
                        for (int i2 = 0; i2 < NetworkManager._networkManager.connectedPlayers.Count && currentPlayerIndex == -1; i2++)
                        {
                            if (NetworkManager._networkManager.connectedPlayers[i2].GetPlayerSteamId().Equals(sortedPlayerSteamIds[i]))
                            {
                                /// skip if player CannotBuild in 'MP vs', he cannot have the last turn
                                if (GameData.loadedData.gameMode == GameMode.MultiplayerCoop || NetworkManager._networkManager.connectedPlayers[i2].GetGameOverState() != GameOverState.MPCannotBuild)
                                {
                                    currentPlayerIndex = i2;
                                }
                            }
                        }
                    }

                    // No connected player matched, so the first connected player starts.
                    if (currentPlayerIndex == -1)
                    {
                        currentPlayerIndex = 0;
                    }

                    currentTurnPlayerIndex = currentPlayerIndex;

                    for (int i = 0; i < connectedPlayersCount; i++)
                    {
                        NetworkManager._networkManager.connectedPlayers[i].RpcOnGameStarted();
                        if (i == currentTurnPlayerIndex)
                        {
                            Debug.Log($"GAME NETWORKING - SERVER: start player {currentTurnPlayerIndex} (Player count: {connectedPlayersCount})");
                            // The previous index wraps backwards so the starting player receives
                            // the turnData of the player just before them. Example: 3 players with
                            // i = 0 gives (0 + 3 - 1) % 3 = 2.
                            int prevIndex = (i + NetworkManager._networkManager.connectedPlayers.Count - 1) % NetworkManager._networkManager.connectedPlayers.Count;
                            StartPlayersTurn(NetworkManager._networkManager.connectedPlayers[prevIndex], i);
                        }
                        else
                        {
                            NetworkManager._networkManager.connectedPlayers[i].EndCurrentTurnOnServer();
                        }
                    }
                }
                /// Is new Game
                else
                {
                    // New game: the host's own player, found by comparing player ids with
                    // localPlayer, takes the first turn with fresh TurnData, and every other
                    // player's turn is ended.
                    for (int i = 0; i < connectedPlayersCount; i++)
                    {
                        NetworkManager._networkManager.connectedPlayers[i].RpcOnGameStarted();
                        if (localPlayer.GetPlayerId().Equals(NetworkManager._networkManager.connectedPlayers[i].GetPlayerId()))
                        {
                            currentTurnPlayerIndex = i;
                            Debug.Log($"GAME NETWORKING - SERVER: start player {currentTurnPlayerIndex} (Player count: {connectedPlayersCount})");
                            StartPlayersTurn(null, i);
                        }
                        else
                        {
                            NetworkManager._networkManager.connectedPlayers[i].EndCurrentTurnOnServer();
                        }
                    }
                }
            }
            else if (NetworkClient.activeHost)
            {
                // A host playing alone starts with a fresh TurnData; no other player needs a turn
                // ended.
                localPlayer.RpcOnGameStarted();
                localPlayer.StartNextTurnOnServer(new NetworkPlayer.TurnData());
            }
        }

        /// <summary>
        /// Handles a player rejoining a paused game. The manager is told the steam id reconnected,
        /// the pending cancel callback is dropped without running, and the unpause is broadcast
        /// before the reconnect is logged.
        /// </summary>
        [Server]
        private void ContinueGameOnReconnect(string playerId, ulong steamId)
        {
            if (!NetworkServer.active)
            {
                Debug.LogWarning("[Server] function 'System.Void TerraScape.Networking.GameNetworking::ContinueGameOnReconnect(System.String,System.UInt64)' called when server was not active");
                return;
            }
            Debug.Log($"GAME NETWORKING - SERVER: ContinueGame (Player count: {NetworkManager._networkManager.connectedPlayers.Count})");
            NetworkManager._networkManager.OnPlayerReconnected(steamId);
            // The callback belongs to the wait that just ended; clearing it stops a later
            // cancellation from running it.
            onWaitingForReconnectCancelledCallback = null;
            gamePaused = false;
            // Unpausing also resets the countdown and sends every client a fresh players list.
            PauseGameForReconnect(false);

            if (LogPanel.instance && LogPanel.instance.isInitialized)
            {
                AddConnectionStatusLogForAllPlayers(playerId, LogPanel.instance.playerReconnectedLoca);
            }
        }

        /// <summary>
        /// Stops the countdown from ticking while the game stays paused, then shows the
        /// reconnecting player's name on the host panel and on each client. The countdown only
        /// ticks again after PauseGameForReconnect(true) is called.
        /// </summary>
        [Server]
        public void OnPlayerStartedReconnect(
            string playerId, 
            ulong steamId, 
            string steamName)
        {
            if (!NetworkServer.active)
            {
                Debug.LogWarning("[Server] function 'System.Void TerraScape.Networking.GameNetworking::OnPlayerStartedReconnect(System.String,System.UInt64,System.String)' called when server was not active");
                return;
            }
            Debug.Log($"GAME NETWORKING - SERVER: OnPlayerStartedReconnect: {steamName}");
            reconnectingCountdown = false;
            IngameMultiplayerPanel.Instance.SetPlayerReconnecting(steamName, false);
            /// Update UI that connected player reconnects
            for (int i = 0; i < connectedPlayersCount; i++)
            {
                NetworkManager._networkManager.connectedPlayers[i].SetClientPlayerReconnecting(steamName);
            }
        }
        #endregion

        #region Game Control
        [Server]
        public void SetPlayerDisconnected(string playerId, ulong steamId)
        {
            if (!NetworkServer.active)
            {
                Debug.LogWarning("[Server] function 'System.Void TerraScape.Networking.GameNetworking::SetPlayerDisconnected(System.String,System.UInt64)' called when server was not active");
                return;
            }
            // Removing the id means the player must report again through SetPlayerGameStarted
            // before the counts match. It also makes the player count as absent in
            // OnWaitingForReconnectCancelled.
            if (startedGamePlayerIds.Contains(playerId))
            {
                startedGamePlayerIds.Remove(playerId);
            }

            PauseGameForReconnect(true);

            if (LogPanel.instance && LogPanel.instance.isInitialized)
            {
                AddConnectionStatusLogForAllPlayers(playerId, LogPanel.instance.playerDisconnectedUnexpectedlyLoca);
            }
        }

        /// <summary>
        /// One path serves both pausing and resuming: both flags take the argument and the
        /// countdown is reset to the full setting either way, so the next pause always starts with
        /// full time. Null entries in the player list are skipped. On resume, each client also
        /// receives the current players list.
        /// </summary>
        [Server]
        public void PauseGameForReconnect(bool pause = true)
        {
            if (!NetworkServer.active)
            {
                Debug.LogWarning("[Server] function 'System.Void TerraScape.Networking.GameNetworking::PauseGameForReconnect(System.Boolean)' called when server was not active");
                return;
            }
            Debug.Log($"GAME NETWORKING - SERVER: WaitForReconnectPauseGame");
            gamePaused = pause;
            reconnectingCountdown = pause;
            waitingForReconnectCountdown = GameSettings.gameSettings.playerReconnectCountdownSec;

            for (int i = 0; i < connectedPlayersCount; i++)
            {
                if (NetworkManager._networkManager.connectedPlayers[i] != null)
                {
                    NetworkManager._networkManager.connectedPlayers[i].RpcOnGamePausedForReconnect(pause);
                    if (!pause)
                    {
                        NetworkManager._networkManager.connectedPlayers[i].RpcUpdatePlayersList(NetworkManager._networkManager.connectedPlayers);
                    }
                }
            }

            if (LogPanel.instance && LogPanel.instance.isInitialized)
            {
                AddConnectionStatusLogForAllPlayers(null, LogPanel.instance.gamePausedForReconnectLoca);
            }
        }

        /// <summary>
        /// Counts down only on the host, and only when the game has started, is paused with the
        /// countdown ticking, a current game exists and the saved game state is still running. Each
        /// frame subtracts deltaTime and sends the new value to the host panel and to every client.
        /// Example: with 60 seconds at 60 frames a second, about 3600 frames pass before the wait
        /// is cancelled.
        /// </summary>
        private void CheckWaitingForReconnectCountdown()
        {
            if (gameStarted && gamePaused && reconnectingCountdown && NetworkClient.activeHost && Game.currentGame != null && GameData.loadedData != null && GameData.loadedData.gameOverState == GameOverState.running)
            {
                waitingForReconnectCountdown -= Time.deltaTime;
                IngameMultiplayerPanel.Instance.SetWaitingForReconnectCountdown(waitingForReconnectCountdown);

                for (int i = 0; i < connectedPlayersCount; i++)
                {
                    NetworkManager._networkManager.connectedPlayers[i].RpcClientUpdateWaitingForReconnectionCountdown(waitingForReconnectCountdown);
                }

                // The float almost never lands exactly on zero, so the test is "at or below".
                // Cancelling unpauses and clears reconnectingCountdown, so this fires once per
                // wait.
                if (waitingForReconnectCountdown <= 0)
                {
                    OnWaitingForReconnectCancelled();
                }
            }
        }

        /// <summary>
        /// Reached when the countdown runs out, or called directly. It tells the manager, unpauses,
        /// marks the first saved player whose id is not in startedGamePlayerIds as MPGameOver and
        /// passes that player's index to CheckStartNextTurn. It then runs and clears the pending
        /// callback and logs the cancellation.
        /// </summary>
        public void OnWaitingForReconnectCancelled(bool byHost = false)
        {
            NetworkManager._networkManager.OnWaitingForReconnectCancelled();
            networking.PauseGameForReconnect(false);

            // The break means at most one absent player is marked game over per cancellation.
            for (int i = 0; i < GameData.loadedData.players.Count; i++)
            {
                if (!networking.startedGamePlayerIds.Contains(GameData.loadedData.players[i].playerId))
                {
                    GameData.loadedData.players[i].gameOverState = GameOverState.MPGameOver;
                    CheckStartNextTurn(i);
                    break;
                }
            }

            onWaitingForReconnectCancelledCallback?.Invoke();
            onWaitingForReconnectCancelledCallback = null;

            if (LogPanel.instance && LogPanel.instance.isInitialized)
            {
                AddConnectionStatusLogForAllPlayers(null, LogPanel.instance.gamePausedForReconnectCancelledLoca);
            }
        }

        /// <summary>
        /// Starts a new turn only when the given index equals the current turn holder. The index is
        /// wrapped by the connected count and the turn starts with fresh TurnData. Example: index 2
        /// with 2 connected gives 2 % 2 = 0. The count check guards the modulo against zero.
        /// </summary>
        private void CheckStartNextTurn(int playerIndex)
        {
            /// our Turn
            if (currentTurnPlayerIndex == playerIndex && NetworkManager._networkManager.connectedPlayersCount > 0)
            {
                int nextTurnIndex = playerIndex % NetworkManager._networkManager.connectedPlayersCount;
                networking.StartPlayersTurn(null, nextTurnIndex);
            }
        }

        [Server]
        public bool IsMultiplayerGameOver()
        {
            if (!NetworkServer.active)
            {
                Debug.LogWarning("[Server] function 'System.Boolean TerraScape.Networking.GameNetworking::IsMultiplayerGameOver()' called when server was not active");
                return default;
            }

            // Tallies per connected player. The won count accepts either the player's won flag or
            // points at or above a positive map goal.
            int mapIsFullPlayers = 0;
            int reachedMaxTurnPlayers = 0;
            int gameOverPlayers = 0;
            int lostPlayers = 0;
            int wonPlayers = 0;
            // Starting at int.MinValue lets the first Mathf.Max take the first player's turn.
            int connectedPlayersMaxTurn = int.MinValue;
            int wonPlayersMaxTurn = int.MinValue;
            for (int i = 0; i < NetworkManager._networkManager.connectedPlayers.Count; i++)
            {
                if (NetworkManager._networkManager.connectedPlayers[i].isMapFullMultiplayer)
                {
                    mapIsFullPlayers++;
                }
                if (NetworkManager._networkManager.connectedPlayers[i].Turn >= maxPlayerTurn)
                {
                    reachedMaxTurnPlayers++;
                }
                if (NetworkManager._networkManager.connectedPlayers[i].isGameOverMultiplayer)
                {
                    gameOverPlayers++;
                }
                if (NetworkManager._networkManager.connectedPlayers[i].cannotBuildMultiplayer)
                {
                    lostPlayers++;
                }
                // a player at the goal has won, as the last turn that StartNextTurnOnServer gives counts it
                if (NetworkManager._networkManager.connectedPlayers[i].hasWonMultiplayer || GameData.loadedData.GetMultiplayerMapGoal() > 0 && NetworkManager._networkManager.connectedPlayers[i].playerData.points >= GameData.loadedData.GetMultiplayerMapGoal())
                {
                    wonPlayers++;
                    wonPlayersMaxTurn = Mathf.Max(wonPlayersMaxTurn, NetworkManager._networkManager.connectedPlayers[i].Turn);
                }
                connectedPlayersMaxTurn = Mathf.Max(connectedPlayersMaxTurn, NetworkManager._networkManager.connectedPlayers[i].Turn);
            }
            Debug.Log($"GAME NETWORKING: IsMultiplayerGameOver - mapIsFullPlayers: {mapIsFullPlayers}, reachedMaxTurnPlayers: {reachedMaxTurnPlayers}, gameOverPlayers: {gameOverPlayers}, lostPlayers: {lostPlayers}, wonPlayers: {wonPlayers}, maxPlayerTurn: {connectedPlayersMaxTurn}, connectedPlayers: {NetworkManager._networkManager.connectedPlayers.Count}");

            bool isGameOver = false;
            // Versus and coop have separate rules. Any other mode leaves isGameOver false.
            if (GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerVS)
            {
                // Example for the fourth condition: 3 players, 2 who cannot build and 1 who won
                // gives 3 >= 3, so the game ends. The "> 0" guard stops an empty sum from
                // satisfying the test.
                isGameOver =
                    /// 1. End game condition: all buildings are build
                    mapIsFullPlayers >= connectedPlayersCount ||
                    /// 2. End game condition: reached max number of turns
                    reachedMaxTurnPlayers >= connectedPlayersCount ||
                    /// 3. End game condition: all players ended game
                    gameOverPlayers >= connectedPlayersCount ||
                    /// 4. End game condition: all players have been eliminated
                    ((lostPlayers + wonPlayers) > 0 && (lostPlayers + wonPlayers) >= connectedPlayersCount);

                // When none of the immediate conditions hold, a turn cap may be set so that
                // remaining players finish the round. Example: 3 players, one wins at turn 7, so
                // maxPlayerTurn becomes 7 and the game ends once every player who can still build
                // reaches turn 7.
                if (!isGameOver)
                {
                    /// Check game has won condition: winners have build the Castle at previous Turn checker
                    if (wonPlayers > 0)
                    {
                        // A winner's highest turn becomes the cap that the others must reach.
                        maxPlayerTurn = wonPlayersMaxTurn;
                    }
                    /// Check game has won condition: eliminate all another players who cannot build anymore
                    if (lostPlayers > 0 && lostPlayers == connectedPlayersCount - 1)
                    {
                        // When all but one player cannot build, the cap becomes the highest turn
                        // of any connected player, letting the last builder catch up. If both
                        // rules apply, this assignment overrides the winners' cap.
                        maxPlayerTurn = connectedPlayersMaxTurn;
                    }

                    // Starts true and is ANDed with each player who can still build, so a single
                    // player below the cap keeps the game going. With maxPlayerTurn still
                    // int.MaxValue this loop cannot end the game.
                    isGameOver = true;
                    foreach (NetworkPlayer player in NetworkManager._networkManager.connectedPlayers)
                    {
                        if (player.cannotBuildMultiplayer == false)
                        {
                            isGameOver &= player.Turn >= maxPlayerTurn;
                        }
                    }
                }
            }
            else if (GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop)
            {
                // Coop ends only when every connected player's map is full or every connected
                // player cannot build.
                isGameOver =
                    /// 1. End game condition: all buildings are build
                    mapIsFullPlayers >= connectedPlayersCount ||
                    /// 2. End game condition: lost game
                    lostPlayers >= connectedPlayersCount;
            }

            Debug.Log($"GAME NETWORKING: IsMultiplayerGameOver: {isGameOver}");
            if (isGameOver)
            {
                // Being a check does not stop it from acting: a true result immediately broadcasts
                // game over.
                SetMultiplayerGameOver();
            }
            return isGameOver;
        }

        /// <summary>
        /// Sends each connected player the full player list with the game-over call so every client
        /// gets the same final standings. No server check is made here; callers are server methods.
        /// </summary>
        private void SetMultiplayerGameOver()
        {
            /// SERVER - call GameOver for all players
            foreach (NetworkPlayer localPlayer in NetworkManager._networkManager.connectedPlayers)
            {
                localPlayer.RpcSetGameOver(NetworkManager._networkManager.connectedPlayers);
            }
        }

        /// <summary>
        /// Runs the game-over check before handing on the turn, and that check may itself end the
        /// game. With several players, the current player's turn ends and the search moves forward
        /// with wrap-around, never reconsidering the current player. If no eligible player is
        /// found, the game ends. A lone host starts its own next turn with its existing turnData.
        /// </summary>
        [Server]
        public void StartNextPlayersTurn()
        {
            if (!NetworkServer.active)
            {
                Debug.LogWarning("[Server] function 'System.Void TerraScape.Networking.GameNetworking::StartNextPlayersTurn()' called when server was not active");
                return;
            }
            Debug.Log($"GAME NETWORKING - SERVER: StartNextPlayersTurn (current {currentTurnPlayerIndex})");
            /// currentPlayerIndex - is incremented at the end of a Turn
            if (IsMultiplayerGameOver() == false)
            {
                if (connectedPlayersCount > 1)
                {
                    NetworkPlayer currentPlayer = NetworkManager._networkManager.connectedPlayers[currentTurnPlayerIndex];
                    currentPlayer.EndCurrentTurnOnServer();

                    bool foundNextPlayer = false;
                    // Example: 4 players with the current index 2 checks indices 3, 0 and 1 in
                    // that order.
                    for (int i = 1; i < NetworkManager._networkManager.connectedPlayers.Count; i++)
                    {
                        int nextIndex = (currentTurnPlayerIndex + i) % NetworkManager._networkManager.connectedPlayers.Count;
                        NetworkPlayer nextPlayer = NetworkManager._networkManager.connectedPlayers[nextIndex];

                        // Versus also skips players who have won or cannot build, while coop skips
                        // only players whose map is full or whose game is over. In any other mode
                        // neither branch matches, no player is found and the game ends.
                        if (GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerVS)
                        {
                            /// Skip player only if all are finished: not won Castle, not MapIsFull, not gameOver
                            if (nextPlayer.cannotBuildMultiplayer || nextPlayer.hasWonMultiplayer || nextPlayer.isMapFullMultiplayer || nextPlayer.isGameOverMultiplayer)
                            {
                                /// Skip player
                                continue;
                            }
                            currentTurnPlayerIndex = nextIndex;
                            foundNextPlayer = true;
                            break;
                        }
                        else if (GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop)
                        {
                            /// Skip player only if all are finished: not MapIsFull, not gameOver
                            if (nextPlayer.isMapFullMultiplayer || nextPlayer.isGameOverMultiplayer)
                            {
                                /// Skip player
                                continue;
                            }
                            currentTurnPlayerIndex = nextIndex;
                            foundNextPlayer = true;
                            break;
                        }
                    }

                    if (foundNextPlayer)
                    {
                        // The player whose turn just ended hands their turnData to the next
                        // player.
                        StartPlayersTurn(currentPlayer, currentTurnPlayerIndex);
                    }
                    else
                    {
                        SetMultiplayerGameOver();
                    }
                }
                else
                {
                    localPlayer.StartNextTurnOnServer(localPlayer.turnData);
                }
            }
        }

        /// <summary>
        /// Wraps the given index by the connected count and delegates. StartPlayersTurn makes the
        /// server check and wraps the index again. Example: index 3 with 3 players starts player 0.
        /// </summary>
        public void StartNextPlayersTurn(NetworkPlayer currentPlayer, int currentPlayerIndex)
        {
            int nextTurnIndex = currentPlayerIndex % NetworkManager._networkManager.connectedPlayersCount;
            networking.StartPlayersTurn(currentPlayer, nextTurnIndex);
        }

        /// <summary>
        /// Sets the turn holder to the wrapped index and starts that player's turn with the
        /// previous player's turnData, or fresh TurnData when prevPlayer is null. Example: index 5
        /// with 3 players gives 2.
        /// </summary>
        [Server]
        public void StartPlayersTurn(NetworkPlayer prevPlayer, int index)
        {
            if (!NetworkServer.active)
            {
                Debug.LogWarning("[Server] function 'System.Void TerraScape.Networking.GameNetworking::StartPlayersTurn(TerraScape.Networking.NetworkPlayer,System.Int32)' called when server was not active");
                return;
            }
            currentTurnPlayerIndex = index % NetworkManager._networkManager.connectedPlayers.Count;
            Debug.Log($"GAME NETWORKING - SERVER: StartNextPlayersTurn: {currentTurnPlayerIndex}");
            { 
                NetworkPlayer nextPlayer = NetworkManager._networkManager.connectedPlayers[currentTurnPlayerIndex];
                nextPlayer.StartNextTurnOnServer(prevPlayer == null ? new NetworkPlayer.TurnData() : prevPlayer.turnData);
            }
        }

        [Server]
        public void AddLogForAllPlayers(string playerId, BuiltBuilding builtBuilding)
        {
            if (!NetworkServer.active)
            {
                Debug.LogWarning("[Server] function 'System.Void TerraScape.Networking.GameNetworking::AddLogForAllPlayers(System.String,TerraScape.Gameplay.BuiltBuilding)' called when server was not active");
                return;
            }
            // The timestamp uses the machine's local time.
            LogData log = new()
            {
                timestamp = new Timestamp(System.DateTime.Now),
                logType = LogType.BuiltBuilding,
                buildingType = builtBuilding.buildingType,
                legendaryBuildingType = builtBuilding.legendaryBuildingType,
                coordinates = builtBuilding.coordinates,
                points = builtBuilding.points,
            };
            AddLogForAllPlayers(playerId, log);
        }

        [Server]
        public void AddLogForAllPlayers(string playerId, BuiltBuilding builtBuilding, bool byDemolition)
        {
            if (!NetworkServer.active)
            {
                Debug.LogWarning("[Server] function 'System.Void TerraScape.Networking.GameNetworking::AddLogForAllPlayers(System.String,TerraScape.Gameplay.BuiltBuilding,System.Boolean)' called when server was not active");
                return;
            }
        }

        [Server]
        public void AddLogForAllPlayers(string playerId, BuiltBuilding oldBuilding, BuiltBuilding newBuilding)
        {
            if (!NetworkServer.active)
            {
                Debug.LogWarning("[Server] function 'System.Void TerraScape.Networking.GameNetworking::AddLogForAllPlayers(System.String,TerraScape.Gameplay.BuiltBuilding,TerraScape.Gameplay.BuiltBuilding)' called when server was not active");
                return;
            }

            // Only a replacement that results in a Keep is logged, and its upgrade level is
            // included; any other building type sends no log.
            if (newBuilding.buildingType == BuildingType.Keep)
            {
                LogData log = new()
                {
                    timestamp = new Timestamp(System.DateTime.Now),
                    logType = LogType.UpgradedKeep,
                    buildingType = newBuilding.buildingType,
                    legendaryBuildingType = newBuilding.legendaryBuildingType,
                    coordinates = newBuilding.coordinates,
                    points = newBuilding.points,
                    level = newBuilding.upgradeLevel,
                };
                AddLogForAllPlayers(playerId, log);
            }
        }

        [Server]
        public void AddLogForAllPlayers(string playerId, BuiltMergedBuilding builtMergedBuilding)
        {
            if (!NetworkServer.active)
            {
                Debug.LogWarning("[Server] function 'System.Void TerraScape.Networking.GameNetworking::AddLogForAllPlayers(System.String,TerraScape.Gameplay.BuiltMergedBuilding)' called when server was not active");
                return;
            }
            // A merged building is logged at its centre coordinates with no points.
            LogData log = new()
            {
                timestamp = new Timestamp(System.DateTime.Now),
                logType = LogType.BuiltMergedBuilding,
                mergedBuildingType = builtMergedBuilding.buildingType,
                coordinates = builtMergedBuilding.centerCoordinates,
            };
            AddLogForAllPlayers(playerId, log);
        }

        [Server]
        public void AddLogForAllPlayers(string playerId, BuiltMergedBuilding builtMergedBuilding, bool byDemolition)
        {
            if (!NetworkServer.active)
            {
                Debug.LogWarning("[Server] function 'System.Void TerraScape.Networking.GameNetworking::AddLogForAllPlayers(System.String,TerraScape.Gameplay.BuiltMergedBuilding,System.Boolean)' called when server was not active");
                return;
            }
        }

        [Server]
        public void AddLogForAllPlayers(string playerId, BuiltExtra builtExtra, BuildingType buildingType = BuildingType.None, MergedBuildingType mergedBuildingType = MergedBuildingType.None, HexCellFeature featureType = HexCellFeature.None)
        {
            if (!NetworkServer.active)
            {
                Debug.LogWarning("[Server] function 'System.Void TerraScape.Networking.GameNetworking::AddLogForAllPlayers(System.String,TerraScape.Gameplay.BuiltExtra,TerraScape.Configs.BuildingType,TerraScape.Configs.MergedBuildingType,TerraScape.Configs.HexCellFeature)' called when server was not active");
                return;
            }
            // The optional types default to None and describe the thing the extra was placed on,
            // if any.
            LogData log = new()
            {
                timestamp = new Timestamp(System.DateTime.Now),
                logType = LogType.BuiltExtra,
                extraType = builtExtra.extraType,
                buildingType = buildingType,
                mergedBuildingType = mergedBuildingType,
                featureType = featureType,
                coordinates = builtExtra.coordinates,
                points = builtExtra.points,
            };
            AddLogForAllPlayers(playerId, log);
        }

        [Server]
        public void AddLogForAllPlayers(string playerId, BuiltExtra builtExtra, bool byDemolition)
        {
            if (!NetworkServer.active)
            {
                Debug.LogWarning("[Server] function 'System.Void TerraScape.Networking.GameNetworking::AddLogForAllPlayers(System.String,TerraScape.Gameplay.BuiltExtra,System.Boolean)' called when server was not active");
                return;
            }
        }

        [Server]
        public void AddLogForAllPlayers(string playerId, DeckType deckType)
        {
            if (!NetworkServer.active)
            {
                Debug.LogWarning("[Server] function 'System.Void TerraScape.Networking.GameNetworking::AddLogForAllPlayers(System.String,TerraScape.Configs.DeckType)' called when server was not active");
                return;
            }
            LogData log = new()
            {
                timestamp = new Timestamp(System.DateTime.Now),
                logType = LogType.UnlockedDeck,
                deckType = deckType,
            };
            AddLogForAllPlayers(playerId, log);
        }

        [Server]
        public void AddLogForAllPlayers(string playerId, BuildingType buildingType)
        {
            if (!NetworkServer.active)
            {
                Debug.LogWarning("[Server] function 'System.Void TerraScape.Networking.GameNetworking::AddLogForAllPlayers(System.String,TerraScape.Configs.BuildingType)' called when server was not active");
                return;
            }
            LogData log = new()
            {
                timestamp = new Timestamp(System.DateTime.Now),
                logType = LogType.UnlockedBuilding,
                buildingType = buildingType,
            };
            AddLogForAllPlayers(playerId, log);
        }

        [Server]
        public void AddGameStatusLogForAllPlayers(string playerId, string customLoca)
        {
            if (!NetworkServer.active)
            {
                Debug.LogWarning("[Server] function 'System.Void TerraScape.Networking.GameNetworking::AddGameStatusLogForAllPlayers(System.String,System.String)' called when server was not active");
                return;
            }
            // customLoca carries a localization key that the log view resolves.
            LogData log = new()
            {
                timestamp = new Timestamp(System.DateTime.Now),
                logType = LogType.GameStatus,
                customLoca = customLoca,
            };
            AddLogForAllPlayers(playerId, log);
        }

        /// <summary>
        /// May be called with a null playerId, as the pause messages are; the log then carries no
        /// player name or colour.
        /// </summary>
        [Server]
        public void AddConnectionStatusLogForAllPlayers(string playerId, string customLoca)
        {
            if (!NetworkServer.active)
            {
                Debug.LogWarning("[Server] function 'System.Void TerraScape.Networking.GameNetworking::AddConnectionStatusLogForAllPlayers(System.String,System.String)' called when server was not active");
                return;
            }
            LogData log = new()
            {
                timestamp = new Timestamp(System.DateTime.Now),
                logType = LogType.ConnectionStatus,
                customLoca = customLoca,
            };
            AddLogForAllPlayers(playerId, log);
        }

        /// <summary>
        /// Every typed overload ends here. When a playerId is given, the first connected player
        /// with that id supplies the name and colour. An id with no match leaves those fields as
        /// they were. The log is then sent by RPC to every connected player, the host included.
        /// </summary>
        [Server]
        public void AddLogForAllPlayers(string playerId, LogData logData)
        {
            if (!NetworkServer.active)
            {
                Debug.LogWarning("[Server] function 'System.Void TerraScape.Networking.GameNetworking::AddLogForAllPlayers(System.String,TerraScape.Gameplay.LogData)' called when server was not active");
                return;
            }
            // JsonUtility serializes only fields it supports, so this debug line may not show
            // every part of the log.
            Debug.Log($"GAME NETWORKING - SERVER: AddLogForAllPlayers {playerId} {JsonUtility.ToJson(logData)}");
            if (!string.IsNullOrEmpty(playerId))
            {
                for (int i = 0; i < NetworkManager._networkManager.connectedPlayers.Count; i++)
                {
                    if (!string.IsNullOrEmpty(playerId) && playerId.Equals(NetworkManager._networkManager.connectedPlayers[i].GetPlayerId()))
                    {
                        logData.playerName = NetworkManager._networkManager.connectedPlayers[i].GetPlayerDisplayName();
                        logData.playerColor = NetworkManager._networkManager.connectedPlayers[i].playerData.playerColor;
                        break;
                    }
                }
            }

            for (int i = 0; i < NetworkManager._networkManager.connectedPlayers.Count; i++)
            {
                NetworkManager._networkManager.connectedPlayers[i].RpcAddLog(logData);
            }
        }
        #endregion
    }
}
