/*
 * Runs a multiplayer player object on Mirror: Command bodies run on the server and mostly store
 * what a client sends in this object's fields, and ClientRpc bodies run on clients and update game
 * data and the in-game multiplayer UI. Each UserCode_ body has a static InvokeUserCode_ partner in
 * Mirror's remote-call shape (behaviour, reader, sender connection). The partner checks that the
 * right side is active, reads the arguments from the NetworkReader in the order they were sent,
 * and calls the body. Two handshakes cross sides: RpcSetLoadedGameData answers with
 * CmdOnClientLoadedGameDataSet, and RpcRequestGameStarted answers with CmdOnGameStarted. The four
 * Network* properties send writes through GeneratedSyncVarSetter, each with its own dirty bit.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Mirror;
using UnityEngine;
using UnityEngine.SceneManagement;
using TerraScape.Gameplay;
using TerraScape.Configs;
using TerraScape.Settings;
using TerraScape.UI;
using TerraScape.Utilities;
using TerraScape.Objectives;

namespace TerraScape.Networking
{
    public partial class NetworkPlayer : NetworkBehaviour
    {
        private void MirrorProcessed() { }

        /// <summary>
        /// Write path for playerData. The setter hands the value, the field and dirty bit 1 to
        /// GeneratedSyncVarSetter along with PlayerDataChangedHook, so Mirror marks the value for
        /// sending only when the write goes through this property and not straight to the field.
        /// </summary>
        public NetworkPlayerData NetworkplayerData
        {
            get
            {
                return playerData;
            }
            [param: In]
            set
            {
                GeneratedSyncVarSetter(value, ref playerData, 1uL, PlayerDataChangedHook);
            }
        }

        /// <summary>
        /// Same pattern for turnData with dirty bit 2. Each synced field owns a separate
        /// power-of-two bit, so one mask can flag any mix: 1 | 2 = 3 means playerData and turnData
        /// both changed.
        /// </summary>
        public TurnData NetworkturnData
        {
            get
            {
                return turnData;
            }
            [param: In]
            set
            {
                GeneratedSyncVarSetter(value, ref turnData, 2uL, TurnDataChangedHook);
            }
        }

        /// <summary>
        /// Synced property for playerGameData on dirty bit 4 with PlayerGameDataChangedHook.
        /// CmdOnPlayerGameDataChanged writes through this property on the server for every
        /// connected player, so their hooks and sync run.
        /// </summary>
        public PlayerGameData NetworkplayerGameData
        {
            get
            {
                return playerGameData;
            }
            [param: In]
            set
            {
                GeneratedSyncVarSetter(value, ref playerGameData, 4uL, PlayerGameDataChangedHook);
            }
        }

        /// <summary>
        /// Synced list on dirty bit 8. The setter takes the list reference it is given, so callers
        /// pass a new list, as CmdUpdateHostMetaUnlockIDs does.
        /// </summary>
        public List<ObjectiveData> NetworkhostMetaUnlockedObjectives
        {
            get
            {
                return hostMetaUnlockedObjectives;
            }
            [param: In]
            set
            {
                GeneratedSyncVarSetter(value, ref hostMetaUnlockedObjectives, 8uL, HostMetaUnlockIDsChangedHook);
            }
        }

        /// <summary>
        /// This runs on every client's copy of this player object, not only the local player's. It
        /// logs the received data as JSON, then passes it to Initialize unchanged.
        /// </summary>
        protected void UserCode_RpcInitialize__PlayerData(PlayerData playerData)
        {
            Debug.LogFormat("NETWORK PLAYER: RpcIntitializePlayer {0}", new object[1]
            {
                JsonUtility.ToJson(playerData)
            });
            Initialize(playerData);
        }

        /// <summary>
        /// Receive side of RpcInitialize. When no client is active it logs an error and reads
        /// nothing. Otherwise it deserializes one PlayerData and calls the body on this object. The
        /// other handlers below follow the same guard-then-read pattern.
        /// </summary>
        protected static void InvokeUserCode_RpcInitialize__PlayerData(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcInitialize called on server.");
            }
            else ((NetworkPlayer)obj).UserCode_RpcInitialize__PlayerData(reader.Read<PlayerData>());
        }

        /// <summary>
        /// Server side of the game-start handshake. The player argument is forwarded as sent and is
        /// not compared with this object. When GameNetworking.networking is null, the call only
        /// logs.
        /// </summary>
        protected void UserCode_CmdOnGameStarted__NetworkPlayer(NetworkPlayer player)
        {
            Debug.LogFormat("NETWORK PLAYER: CmdOnGameStarted [playerId = {0}]", new object[1]
            {
                player.GetPlayerId()
            });

            if (GameNetworking.networking != null)
            {
                GameNetworking.networking.SetPlayerGameStarted(player);
            }
        }

        /// <summary>
        /// Commands must run on an active server. The handler resolves the NetworkPlayer argument
        /// from the reader as a behaviour reference rather than a value.
        /// </summary>
        protected static void InvokeUserCode_CmdOnGameStarted__NetworkPlayer(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdOnGameStarted called on client.");
            }
            else ((NetworkPlayer)obj).UserCode_CmdOnGameStarted__NetworkPlayer(reader.ReadNetworkBehaviour<NetworkPlayer>());
        }

        /// <summary>
        /// The server broadcasts this once every player has started. Any copy of this object that
        /// receives it records allPlayersStarted.
        /// </summary>
        protected void UserCode_RpcOnGameStarted()
        {
            Debug.LogFormat("NETWORK PLAYER: RpcOnGameStarted [displayName = {0}, playerId = {1}]", new object[2]
            {
                playerData.displayName,
                playerData.playerId
            });
            allPlayersStarted = true;
            // The UI changes apply only on the local player's object, so remote players' copies
            // leave the panels alone.
            if (base.isLocalPlayer)
            {
                Game.currentGame.SetMultiplayerConponentsInteractable(true);
                IngameMultiplayerPanel.Instance.ShowWaitingForOtherPlayersPanel(false);
                // The "other player's turn" overlay shows exactly when this player lacks the turn:
                // HasTurn false gives true.
                IngameMultiplayerPanel.Instance.ShowOthersPlayersTurnOverlay(!HasTurn, false);
            }
        }

        protected static void InvokeUserCode_RpcOnGameStarted(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcOnGameStarted called on server.");
            }
            else ((NetworkPlayer)obj).UserCode_RpcOnGameStarted();
        }

        /// <summary>
        /// Pauses or resumes play while someone reconnects. gamePaused is stored on every copy; the
        /// panels and controls change only for the local player.
        /// </summary>
        protected void UserCode_RpcOnGamePausedForReconnect__Boolean(bool paused)
        {
            Debug.LogFormat("NETWORK PLAYER: RpcOnGamePausedForReconnect {0} [displayName = {1}, playerId = {2}]", new object[3]
            {
                paused,
                playerData.displayName,
                playerData.playerId
            });

            gamePaused = paused;
            if (base.isLocalPlayer)
            {
                // The waiting-for-players panel is only forced hidden on resume. Pausing leaves it
                // as it was.
                if (!paused)
                {
                    IngameMultiplayerPanel.Instance.ShowWaitingForOtherPlayersPanel(false);
                }

                IngameMultiplayerPanel.Instance.ShowOthersPlayersTurnOverlay(!HasTurn, false);
                // The second argument tells the panel whether this client is also the host
                // (NetworkClient.activeHost).
                IngameMultiplayerPanel.Instance.ShowWaitingForReconnectPanel(paused, NetworkClient.activeHost);
                // Controls are disabled for as long as the game is paused: paused true gives
                // false.
                Game.currentGame.SetMultiplayerConponentsInteractable(!paused);
            }
        }

        protected static void InvokeUserCode_RpcOnGamePausedForReconnect__Boolean(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcOnGamePausedForReconnect called on server.");
            }
            else ((NetworkPlayer)obj).UserCode_RpcOnGamePausedForReconnect__Boolean(reader.ReadBool());
        }

        /// <summary>
        /// The server's request for start confirmation. Only a client that has already set
        /// gameStarted answers. It sends CmdOnGameStarted with itself and replays
        /// OnPlayerGameDataChanged with the current playerGameData, so a late request still gets a
        /// reply and a refresh.
        /// </summary>
        protected void UserCode_RpcRequestGameStarted()
        {
            Debug.LogFormat("NETWORK PLAYER: RpcRequestGameStarted [displayName = {0}, playerId = {1}]", new object[2]
            {
                playerData.displayName,
                playerData.playerId
            });
            if (gameStarted)
            {
                CmdOnGameStarted(this);
                OnPlayerGameDataChanged(playerGameData);
            }
        }

        protected static void InvokeUserCode_RpcRequestGameStarted(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcRequestGameStarted called on server.");
            }
            else ((NetworkPlayer)obj).UserCode_RpcRequestGameStarted();
        }

        /// <summary>
        /// Stores the level the client reports on the server's copy. The value is not range-checked
        /// here.
        /// </summary>
        protected void UserCode_CmdSetCurrentLevel__Int32(int level)
        {
            currentLevel = level;
        }

        protected static void InvokeUserCode_CmdSetCurrentLevel__Int32(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdSetCurrentLevel called on client.");
            }
            else ((NetworkPlayer)obj).UserCode_CmdSetCurrentLevel__Int32(reader.ReadInt());
        }

        /// <summary>
        /// Stores three client-reported values as sent: points into currentPoints, the isCheating
        /// flag into IsCheating, and the string argument into pteranodon. None of them is
        /// validated.
        /// </summary>
        protected void UserCode_CmdSetPoints__Int32__Boolean__String(int points, bool isCheating, string stegoraur)
        {
            currentPoints = points;
            IsCheating = isCheating;
            pteranodon = stegoraur;
        }

        /// <summary>
        /// Argument order on the wire is int, bool, string. It must match the sending side or the
        /// values shift.
        /// </summary>
        protected static void InvokeUserCode_CmdSetPoints__Int32__Boolean__String(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdSetPoints called on client.");
            }
            else ((NetworkPlayer)obj).UserCode_CmdSetPoints__Int32__Boolean__String(reader.ReadInt(), reader.ReadBool(), reader.ReadString());
        }

        /// <summary>
        /// Replaces the whole stored deckLevels list with the received one. No level arithmetic
        /// happens here despite the command's name.
        /// </summary>
        protected void UserCode_CmdIncreaseDeckLevel__List(List<DeckLevel> deckLevels)
        {
            this.deckLevels = deckLevels;
        }

        protected static void InvokeUserCode_CmdIncreaseDeckLevel__List(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdIncreaseDeckLevel called on client.");
            }
            else ((NetworkPlayer)obj).UserCode_CmdIncreaseDeckLevel__List(reader.Read<List<DeckLevel>>());
        }

        /// <summary>
        /// Sets both keep levels together, so they stay consistent for one update.
        /// CmdSetPreviousKeepLevel below changes only the previous one.
        /// </summary>
        protected void UserCode_CmdSetCurrentKeepLevel__Int32__Int32(int currentKeepLevel, int previousKeepLevel)
        {
            this.currentKeepLevel = currentKeepLevel;
            this.previousKeepLevel = previousKeepLevel;
        }

        /// <summary>
        /// Reads two ints: the first is the current keep level and the second is the previous one.
        /// </summary>
        protected static void InvokeUserCode_CmdSetCurrentKeepLevel__Int32__Int32(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdSetCurrentKeepLevel called on client.");
            }
            else ((NetworkPlayer)obj).UserCode_CmdSetCurrentKeepLevel__Int32__Int32(reader.ReadInt(), reader.ReadInt());
        }

        protected void UserCode_CmdSetPreviousKeepLevel__Int32(int previousKeepLevel)
        {
            this.previousKeepLevel = previousKeepLevel;
        }

        protected static void InvokeUserCode_CmdSetPreviousKeepLevel__Int32(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdSetPreviousKeepLevel called on client.");
            }
            else ((NetworkPlayer)obj).UserCode_CmdSetPreviousKeepLevel__Int32(reader.ReadInt());
        }

        /// <summary>
        /// The list setters here and below swap in the deserialized list by reference. Nothing is
        /// merged with what was stored before.
        /// </summary>
        protected void UserCode_CmdSetUnlockedDecks__List(List<DeckType> unlockedDecks)
        {
            this.unlockedDecks = unlockedDecks;
        }

        protected static void InvokeUserCode_CmdSetUnlockedDecks__List(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdSetUnlockedDecks called on client.");
            }
            else ((NetworkPlayer)obj).UserCode_CmdSetUnlockedDecks__List(reader.Read<List<DeckType>>());
        }

        /// <summary>
        /// Logs a deck unlock to all players through GameNetworking, except in MultiplayerVS mode,
        /// where nothing happens. The playerId is taken from the message, not from this object.
        /// </summary>
        protected void UserCode_CmdAddNewlyUnlockedDeck__String__DeckType(string playerId, DeckType unlockedDeck)
        {
            if (GameData.loadedData.GetCurrentGameMode() != GameMode.MultiplayerVS)
            {
                GameNetworking.networking.AddLogForAllPlayers(playerId, unlockedDeck);
            }
        }

        /// <summary>
        /// The deck type is read with the project's NetworkReadWriteFunctions.ReadDeckType, while
        /// the building command below uses the generic Read. Each must pair with the matching
        /// writer.
        /// </summary>
        protected static void InvokeUserCode_CmdAddNewlyUnlockedDeck__String__DeckType(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdAddNewlyUnlockedDeck called on client.");
            }
            else ((NetworkPlayer)obj).UserCode_CmdAddNewlyUnlockedDeck__String__DeckType(reader.ReadString(), NetworkReadWriteFunctions.ReadDeckType(reader));
        }

        protected void UserCode_CmdSetGuaranteedDecks__List(List<DeckType> guaranteedDecks)
        {
            this.guaranteedDecks = guaranteedDecks;
        }

        protected static void InvokeUserCode_CmdSetGuaranteedDecks__List(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdSetGuaranteedDecks called on client.");
            }
            else ((NetworkPlayer)obj).UserCode_CmdSetGuaranteedDecks__List(reader.Read<List<DeckType>>());
        }

        protected void UserCode_CmdSetNewlyUnlockedBuildings__List(List<BuildingType> newlyUnlockedBuildings)
        {
            this.newlyUnlockedBuildings = newlyUnlockedBuildings;
        }

        protected static void InvokeUserCode_CmdSetNewlyUnlockedBuildings__List(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdSetNewlyUnlockedBuildings called on client.");
            }
            else ((NetworkPlayer)obj).UserCode_CmdSetNewlyUnlockedBuildings__List(reader.Read<List<BuildingType>>());
        }

        /// <summary>
        /// Building counterpart of CmdAddNewlyUnlockedDeck, with the same MultiplayerVS skip and
        /// the same forwarded playerId.
        /// </summary>
        protected void UserCode_CmdAddUnlockedBuilding__String__BuildingType(string playerId, BuildingType unlockedBuilding)
        {
            if (GameData.loadedData.GetCurrentGameMode() != GameMode.MultiplayerVS)
            {
                GameNetworking.networking.AddLogForAllPlayers(playerId, unlockedBuilding);
            }
        }

        protected static void InvokeUserCode_CmdAddUnlockedBuilding__String__BuildingType(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdAddUnlockedBuilding called on client.");
            }
            else ((NetworkPlayer)obj).UserCode_CmdAddUnlockedBuilding__String__BuildingType(reader.ReadString(), reader.Read<BuildingType>());
        }

        protected void UserCode_CmdSetNewlyUnlockedDecks__List(List<DeckType> newlyUnlockedDecks)
        {
            this.newlyUnlockedDecks = newlyUnlockedDecks;
        }

        protected static void InvokeUserCode_CmdSetNewlyUnlockedDecks__List(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdSetNewlyUnlockedDecks called on client.");
            }
            else ((NetworkPlayer)obj).UserCode_CmdSetNewlyUnlockedDecks__List(reader.Read<List<DeckType>>());
        }

        protected void UserCode_CmdSetHasDeckChoice__Boolean(bool hasDeckChoice)
        {
            this.hasDeckChoice = hasDeckChoice;
        }

        protected static void InvokeUserCode_CmdSetHasDeckChoice__Boolean(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdSetHasDeckChoice called on client.");
            }
            else ((NetworkPlayer)obj).UserCode_CmdSetHasDeckChoice__Boolean(reader.ReadBool());
        }

        protected void UserCode_CmdSetCurrentSelectableBuildings__List(List<BuildingStack> currentSelectableBuildings)
        {
            this.currentSelectableBuildings = currentSelectableBuildings;
        }

        protected static void InvokeUserCode_CmdSetCurrentSelectableBuildings__List(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdSetCurrentSelectableBuildings called on client.");
            }
            else ((NetworkPlayer)obj).UserCode_CmdSetCurrentSelectableBuildings__List(reader.Read<List<BuildingStack>>());
        }

        /// <summary>
        /// Stores into currentSelectableExtraCards.
        /// </summary>
        protected void UserCode_CmdSetCurrentSelectableExtraCards__List(List<CardStack> currentSelectableExtraCards)
        {
            this.currentSelectableExtraCards = currentSelectableExtraCards;
        }

        protected static void InvokeUserCode_CmdSetCurrentSelectableExtraCards__List(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdSetCurrentSelectableExtraCards called on client.");
            }
            else ((NetworkPlayer)obj).UserCode_CmdSetCurrentSelectableExtraCards__List(reader.Read<List<CardStack>>());
        }

        /// <summary>
        /// Writes currentSelectableExtraCardStacks, which is a separate field from the one
        /// CmdSetCurrentSelectableExtraCards fills, even though both take List&lt;CardStack&gt;.
        /// </summary>
        protected void UserCode_CmdSetCurrentSelectableExtras__List(List<CardStack> currentSelectableExtraCardStacks)
        {
            this.currentSelectableExtraCardStacks = currentSelectableExtraCardStacks;
        }

        protected static void InvokeUserCode_CmdSetCurrentSelectableExtras__List(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdSetCurrentSelectableExtras called on client.");
            }
            else ((NetworkPlayer)obj).UserCode_CmdSetCurrentSelectableExtras__List(reader.Read<List<CardStack>>());
        }

        protected void UserCode_CmdSetCurrentSelectableDecks__List(List<DeckType> currentSelectableDecks)
        {
            this.currentSelectableDecks = currentSelectableDecks;
        }

        protected static void InvokeUserCode_CmdSetCurrentSelectableDecks__List(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdSetCurrentSelectableDecks called on client.");
            }
            else ((NetworkPlayer)obj).UserCode_CmdSetCurrentSelectableDecks__List(reader.Read<List<DeckType>>());
        }

        protected void UserCode_CmdSetAllUnlockedBuildings__List(List<BuildingType> allUnlockedBuildings)
        {
            this.allUnlockedBuildings = allUnlockedBuildings;
        }

        protected static void InvokeUserCode_CmdSetAllUnlockedBuildings__List(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdSetAllUnlockedBuildings called on client.");
            }
            else ((NetworkPlayer)obj).UserCode_CmdSetAllUnlockedBuildings__List(reader.Read<List<BuildingType>>());
        }

        protected void UserCode_CmdSetUnlockedBuildingsByMB__List(List<BuildingType> unlockedBuildingsByMB)
        {
            this.unlockedBuildingsByMB = unlockedBuildingsByMB;
        }

        protected static void InvokeUserCode_CmdSetUnlockedBuildingsByMB__List(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdSetUnlockedBuildingsByMB called on client.");
            }
            else ((NetworkPlayer)obj).UserCode_CmdSetUnlockedBuildingsByMB__List(reader.Read<List<BuildingType>>());
        }

        protected void UserCode_CmdSetAllPlacedBuildings__List(List<BuildingType> allPlacedBuildings)
        {
            this.allPlacedBuildings = allPlacedBuildings;
        }

        protected static void InvokeUserCode_CmdSetAllPlacedBuildings__List(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdSetAllPlacedBuildings called on client.");
            }
            else ((NetworkPlayer)obj).UserCode_CmdSetAllPlacedBuildings__List(reader.Read<List<BuildingType>>());
        }

        protected void UserCode_CmdSetAdditionalUnlockedMergedBuildings__List(List<MergedBuildingType> additionalUnlockedMergedBuildings)
        {
            this.additionalUnlockedMergedBuildings = additionalUnlockedMergedBuildings;
        }

        protected static void InvokeUserCode_CmdSetAdditionalUnlockedMergedBuildings__List(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdSetAdditionalUnlockedMergedBuildings called on client.");
            }
            else ((NetworkPlayer)obj).UserCode_CmdSetAdditionalUnlockedMergedBuildings__List(reader.Read<List<MergedBuildingType>>());
        }

        /// <summary>
        /// Keeps the client's GameStats object on the server as received.
        /// </summary>
        protected void UserCode_CmdSetGameStats__GameStats(GameStats gameStats)
        {
            this.gameStats = gameStats;
        }

        protected static void InvokeUserCode_CmdSetGameStats__GameStats(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdSetGameStats called on client.");
            }
            else ((NetworkPlayer)obj).UserCode_CmdSetGameStats__GameStats(reader.Read<GameStats>());
        }

        /// <summary>
        /// Only the local player's object acts on this. It forwards all ten values, in the same
        /// order, to NetworkManager's onGameDataUpdated event, if one is subscribed. The log lists
        /// the goal and the mode in a different order from the event's argument list.
        /// </summary>
        protected void UserCode_RpcUpdateGameData__MapSize__MapShape__LandscapeType__String__Int32__GameMode__MultiplayerTargetScoreType__MultiplayerGameSpeedType__Boolean__List(MapSize mapSize, MapShape mapShape, LandscapeType landshape, string seed, int customMultiplayerMapGoal, GameMode mpGameMode, MultiplayerTargetScoreType targetScoreType, MultiplayerGameSpeedType gameSpeedType, bool legendariesEnabled, List<BasicPlayerData> basicPlayerDatas)
        {
            if (base.isLocalPlayer)
            {
                Debug.LogFormat("NETWORK PLAYER: RpcUpdateGameData: {0} {1} {2} {3} {4} {5} {6} {7} {8}", mapSize, mapShape, landshape, seed, mpGameMode, customMultiplayerMapGoal, targetScoreType, gameSpeedType, legendariesEnabled);
                
                NetworkManager._networkManager.onGameDataUpdated?.Invoke(mapSize, mapShape, landshape, seed, customMultiplayerMapGoal, mpGameMode, targetScoreType, gameSpeedType, legendariesEnabled, basicPlayerDatas);
            }
        }

        /// <summary>
        /// Read order: map size, shape, landscape, seed string, int goal, mode, target score type,
        /// speed type, legendaries flag, then the player list. Changing the RPC's parameters means
        /// changing this order too.
        /// </summary>
        protected static void InvokeUserCode_RpcUpdateGameData__MapSize__MapShape__LandscapeType__String__Int32__GameMode__MultiplayerTargetScoreType__MultiplayerGameSpeedType__Boolean__List(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcUpdateGameData called on server.");
            }
            else ((NetworkPlayer)obj).UserCode_RpcUpdateGameData__MapSize__MapShape__LandscapeType__String__Int32__GameMode__MultiplayerTargetScoreType__MultiplayerGameSpeedType__Boolean__List(reader.Read<MapSize>(), reader.Read<MapShape>(), reader.Read<LandscapeType>(), reader.ReadString(), reader.ReadInt(), reader.Read<GameMode>(), reader.Read<MultiplayerTargetScoreType>(), reader.Read<MultiplayerGameSpeedType>(), reader.ReadBool(), reader.Read<List<BasicPlayerData>>());
        }

        /// <summary>
        /// Applies host-sent game data on the local player's client, then acknowledges it back to
        /// the server.
        /// </summary>
        protected void UserCode_RpcSetLoadedGameData__GameData__Boolean(GameData gameData, bool isLoadedData)
        {
            if (base.isLocalPlayer)
            {
                Debug.LogFormat("NETWORK PLAYER: RpcSetLoadedGameData: {0}", new object[1]
                {
                    JsonUtility.ToJson(gameData)
                });

                // The flag is written onto the received object before Set, so the stored data
                // carries it.
                gameData.isLoadedData = isLoadedData;
                GameData.loadedData.Set(gameData);
                
                // Listeners run after GameData.loadedData.Set, so they can read the new data.
                NetworkManager._networkManager.onLoadedGameDataSet?.Invoke(gameData);

                // The reply goes last. The server's onClientLoadedGameDataSet listeners fire only
                // after this client has stored and announced the data.
                CmdOnClientLoadedGameDataSet(this);
            }
        }

        protected static void InvokeUserCode_RpcSetLoadedGameData__GameData__Boolean(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcSetLoadedGameData called on server.");
            }
            else ((NetworkPlayer)obj).UserCode_RpcSetLoadedGameData__GameData__Boolean(reader.Read<GameData>(), reader.ReadBool());
        }

        /// <summary>
        /// Runs on the server and passes the received player reference to
        /// onClientLoadedGameDataSet. The log shows this object's own playerData.
        /// </summary>
        protected void UserCode_CmdOnClientLoadedGameDataSet__NetworkPlayer(NetworkPlayer player)
        {
            Debug.LogFormat("NETWORK PLAYER: CmdOnClientLoadedGameDataSet: displayName = {0}, playerId = {1}", new object[2]
            {
                playerData.displayName,
                playerData.playerId
            });

            NetworkManager._networkManager.onClientLoadedGameDataSet?.Invoke(player);
        }

        protected static void InvokeUserCode_CmdOnClientLoadedGameDataSet__NetworkPlayer(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdOnClientLoadedGameDataSet called on client.");
            }
            else ((NetworkPlayer)obj).UserCode_CmdOnClientLoadedGameDataSet__NetworkPlayer(reader.ReadNetworkBehaviour<NetworkPlayer>());
        }

        /// <summary>
        /// Loads the requested scene, with one case skipped: a request for Game while the active
        /// scene is already Game does nothing. For example, Game requested while the active scene
        /// is a menu goes ahead, and Game requested while Game is active stops.
        /// </summary>
        protected void UserCode_RpcLoadScene__Scene(SceneLoader.Scene scene)
        {
            Scene activeScene = SceneManager.GetActiveScene();
            if (scene != SceneLoader.Scene.Game || !activeScene.name.Equals(SceneLoader.GetSceneName(SceneLoader.Scene.Game)))
            {
                // The load is wrapped in a delegate so it can run either after the fade or at
                // once. The loading screen is shown only when the target is LoadingScene.
                Action action = delegate
                {
                    if (scene == SceneLoader.Scene.LoadingScene)
                    {
                        GameManager.TryShowLoadingScreen();
                    }
                    SceneLoader.LoadAddressableSceneStatic(scene, null);
                };

                // With an overlay panel, the load waits until the fade-in finishes. Without one,
                // it runs immediately.
                if (GameManager.overlayPanel != null)
                {
                    GameManager.overlayPanel.StartFadeIn(action);
                }
                else
                {
                    action?.Invoke();
                }
            }
        }

        protected static void InvokeUserCode_RpcLoadScene__Scene(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcLoadScene called on server.");
            }
            else ((NetworkPlayer)obj).UserCode_RpcLoadScene__Scene(reader.Read<SceneLoader.Scene>());
        }

        /// <summary>
        /// Server-side merge of a client's PlayerGameData. It works out the highest player level
        /// and keep level among all connected players, stores the data for this player, then pushes
        /// the same maxima to everyone else.
        /// </summary>
        protected void UserCode_CmdOnPlayerGameDataChanged__PlayerGameData(PlayerGameData playerGameData)
        {
            Debug.LogFormat("NETWORK PLAYER: CmdOnPlayerGameDataChanged: displayName = {0}, playerId = {1}\n{2}", new object[3]
            {
                playerData.displayName,
                playerData.playerId,
                JsonUtility.ToJson(playerGameData)
            });

            // The maxima start from the incoming overall values. For example, incoming overall 5
            // and stored player levels of 3 and 7 give 7.
            int localHighestPlayerLevel = playerGameData.overallHighestPlayerLevel;
            int localHighestKeepLevel = playerGameData.overallHighestKeepLevel;
            // This compares each connected player's stored playerLevel and keepLevel. For this
            // player, that is the value before the assignment below.
            foreach (NetworkPlayer player in NetworkManager._networkManager.connectedPlayers)
            {
                if (player.playerGameData.playerLevel > localHighestPlayerLevel)
                {
                    localHighestPlayerLevel = player.playerGameData.playerLevel;
                }

                if (player.playerGameData.keepLevel > localHighestKeepLevel)
                {
                    localHighestKeepLevel = player.playerGameData.keepLevel;
                }
            }

            playerGameData.overallHighestPlayerLevel = localHighestPlayerLevel;
            playerGameData.overallHighestKeepLevel = localHighestKeepLevel;

            // Assigning through the synced property, not the field, is what marks the data for
            // sync and runs the hook.
            NetworkplayerGameData = playerGameData;

            foreach (NetworkPlayer player in NetworkManager._networkManager.connectedPlayers)
            {
                // Players are matched by player id. The sender only gets its per-turn choice flag
                // copied into choseDeckOrExtraThisTurn; its data was already set above.
                if (GetPlayerId().Equals(player.GetPlayerId()))
                {
                    player.choseDeckOrExtraThisTurn = playerGameData.choseDeckOrExtraForTurn;
                }
                else
                {
                    // Every other player gets a new PlayerGameData built from its current data
                    // with the shared maxima applied. It is assigned through the property so their
                    // clients receive the new overall levels.
                    PlayerGameData newPlayerGameData = new PlayerGameData(player.playerGameData);

                    newPlayerGameData.overallHighestPlayerLevel = localHighestPlayerLevel;
                    newPlayerGameData.overallHighestKeepLevel = localHighestKeepLevel;

                    player.NetworkplayerGameData = newPlayerGameData;
                }
            }
        }

        /// <summary>
        /// The payload is read with the project's ReadPlayerGameData, not the generic Read.
        /// </summary>
        protected static void InvokeUserCode_CmdOnPlayerGameDataChanged__PlayerGameData(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdOnPlayerGameDataChanged called on client.");
            }
            else ((NetworkPlayer)obj).UserCode_CmdOnPlayerGameDataChanged__PlayerGameData(NetworkReadWriteFunctions.ReadPlayerGameData(reader));
        }

        /// <summary>
        /// Runs on the server with the host's unlocked objectives list.
        /// </summary>
        protected void UserCode_CmdUpdateHostMetaUnlockIDs__List(List<ObjectiveData> metaUnlockedObjectives)
        {
            // The log prints a fixed placeholder rather than the list contents.
            Debug.LogFormat("NETWORK PLAYER: CmdUpdateHostMetaUnlockIDs {0} [displayName = {1}, playerId = {2}]", new object[3]
            {
                "LIST_OF_IDS",
                playerData.displayName,
                playerData.playerId
            });

            // For each connected player that is not the host, this assigns a new copy of the list
            // to this object's synced property. With no non-host player connected, nothing is
            // assigned. Each assignment replaces the previous copy.
            foreach (NetworkPlayer player in NetworkManager._networkManager.connectedPlayers)
            {
                if (!player.GetPlayerIsHost())
                {
                    NetworkhostMetaUnlockedObjectives = new List<ObjectiveData>(metaUnlockedObjectives);
                }
            }
        }

        /// <summary>
        /// The list is read with NetworkReadWriteFunctions.ReadMetaUnlockIDs, which must pair with
        /// the writer on the sending side.
        /// </summary>
        protected static void InvokeUserCode_CmdUpdateHostMetaUnlockIDs__List(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdUpdateHostMetaUnlockIDs called on client.");
            }
            else ((NetworkPlayer)obj).UserCode_CmdUpdateHostMetaUnlockIDs__List(NetworkReadWriteFunctions.ReadMetaUnlockIDs(reader));
        }
    }
}
