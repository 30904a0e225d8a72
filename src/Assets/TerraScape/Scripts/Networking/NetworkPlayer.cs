/*
 * Holds one networked player's progress on the client (points, level, deck thresholds, keep
 * levels, deck levels and unlocked decks) and sends each change to the server through a matching
 * command. Initialization copies a saved PlayerData record into these fields, then sends the
 * points, cheat flag and point hash to the server and calls CheckUpdatePlayerGameData. SetPoints
 * and CheckIfPlayerIsCheating compare the stored pteranodon string with a fresh hash of the
 * points, and a mismatch latches the cheat flag. Player, turn and player game data are sync
 * variables with change hooks; the level and point setters call UpdatePoints and
 * CheckUpdatePlayerGameData before sending their commands.
 */
using Mirror;
using System;
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Utilities;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TerraScape.Networking
{
    [Serializable]
    public partial class NetworkPlayer : NetworkBehaviour
    {
        /// <summary>
        /// SetPoints and CheckIfPlayerIsCheating combine this flag with |=, so they can set it but
        /// never clear it; Initialize assigns it straight from the saved record.
        /// </summary>
        public bool IsCheating
        {
            get
            {
                return isCheating;
            }
            // The setter does nothing when the value is unchanged, so repeated writes of true show
            // the hint only once.
            private set
            {
                if (isCheating != value)
                {
                    isCheating = value;
                    // Only a change from false to true shows the cheat hint and calls
                    // UpdateIsCheating; a change to false just updates the field.
                    if (isCheating)
                    {
                        Game.currentGame.gameMenu.ActivateCheatHint(true);
                        UpdateIsCheating(isCheating);
                    }
                }
            }
        }

        /// <summary>
        /// The turn properties read whatever turnData holds, either synced from the server or
        /// assigned by Initialize.
        /// </summary>
        public bool HasTurn
        {
            get
            {
                return turnData.hasTurn;
            }
        }

        public int Turn
        {
            get
            {
                return turnData.turn;
            }
        }

        public int OverallTurn
        {
            get
            {
                return turnData.overallTurn;
            }
        }

        /// <summary>
        /// Each end-state property is true only for its own GameOverState value, so at most one of
        /// the four can be true at a time.
        /// </summary>
        public bool cannotBuildMultiplayer
        {
            get { return gameOverState == GameOverState.MPCannotBuild; }
        }

        public bool hasWonMultiplayer
        {
            get { return gameOverState == GameOverState.MPWon; }
        }

        public bool isMapFullMultiplayer
        {
            get { return gameOverState == GameOverState.MPMapFull; }
        }

        public bool isGameOverMultiplayer
        {
            get { return gameOverState == GameOverState.MPGameOver; }
        }

        /// <summary>
        /// Initialize also writes playerData.points on the client to match the restored point
        /// total.
        /// </summary>
        [SyncVar(hook = nameof(PlayerDataChangedHook))]
        public NetworkPlayerData playerData;

        [SyncVar(hook = nameof(TurnDataChangedHook))]
        public TurnData turnData;

        [SyncVar(hook = nameof(PlayerGameDataChangedHook))]
        public PlayerGameData playerGameData;

        /// <summary>
        /// PlayerPrefs key that both static name helpers read and write.
        /// </summary>
        private static string playerPrefString_playerName = "playerName";

        [Header("Game")]
        [SerializeField]
        private int currentPoints;
        [SerializeField]
        private int previousDeckThreshhold;
        [SerializeField]
        private int currentDeckThreshhold;
        [SerializeField]
        private int currentLevel;
        [SerializeField]
        private int currentKeepLevel;
        [SerializeField]
        private int previousKeepLevel;
        /// <summary>
        /// Restored from the saved record; the four multiplayer end-state properties compare
        /// against it.
        /// </summary>
        [SerializeField]
        private GameOverState gameOverState;
        [SerializeField]
        private bool hasDeckChoice;
        [SerializeField]
        private GameStats gameStats;
        [SerializeField]
        private int extraBudgetDeterministics;
        [SerializeField]
        private bool isCheating; 

        /// <summary>
        /// Set to true by OnGameStarted.
        /// </summary>
        private bool gameStarted;
        private bool gamePaused;
        public bool allPlayersStarted;

        /// <summary>
        /// Restored from playerGameData.choseDeckOrExtraForTurn on Initialize and changed through
        /// SetChoseDeckOrExtraThisTurn.
        /// </summary>
        [SerializeField]
        private bool choseDeckOrExtraThisTurn;

        #region EVENTS

        /// <summary>
        /// InitializePlayerFromGameData resets the list and points delegates and subscribes the
        /// current Game's handlers to them.
        /// </summary>
        public Action<NetworkPlayer> onLocalPlayerStarted;
        public Action<NetworkPlayer> onClientStarted;
        public Action<NetworkPlayer> onClientStopped;
        public Action<List<NetworkPlayer>> onPlayerListChanged;
        public Action<NetworkPlayer, int, int> onPointsChanged;
        public Action<NetworkPlayer, bool> onIsCheatingChanged;

        public Action<NetworkPlayerData> onPlayerDataChanged;

        #endregion EVENTS

        /// <summary>
        /// Returns whatever PlayerPrefs gives for the name key when nothing has been saved yet.
        /// </summary>
        public static string GetPlayerNameFromPlayerPrefs()
        {
            return PlayerPrefs.GetString(playerPrefString_playerName);
        }

        public static void SetPlayerNameFromPlayerPrefs(string name)
        {
            PlayerPrefs.SetString(playerPrefString_playerName, name);
        }

        private void Awake()
        {
            // The flag is checked in Awake, so it must already be set when the object is created.
            if (dontDestroyOnLoad)
            {
                DontDestroyOnLoad(gameObject);
            }
        }

        /// <summary>
        /// Releases the subscribers of the player-data, points, local-start and client-stop
        /// delegates when the object is destroyed.
        /// </summary>
        void OnDestroy()
        {
            onPlayerDataChanged = null;
            onPointsChanged = null;
            onLocalPlayerStarted = null;
            onClientStopped = null;
        }

        #region INIT

        [Client]
        public void Initialize(PlayerData playerData)
        {
            // Every [Client] method here starts with this guard: without an active client it logs
            // a warning and returns early, giving the type's default value where a result is
            // expected.
            if (!NetworkClient.active) { Debug.LogWarning("[Client] function 'System.Void TerraScape.Networking.NetworkPlayer::Initialize(TerraScape.Gameplay.PlayerData)' called when client was not active"); return; }

            Debug.LogFormat("NETWORK PLAYER: Initialize (points: {0}, level: {1})", playerData.currentPoints, playerData.currentLevel);

            // Copies the whole saved record field by field. Lists are assigned by reference, so
            // this player and the record share the same list objects afterwards.
            this.currentPoints = playerData.currentPoints;
            this.previousDeckThreshhold = playerData.previousDeckThreshhold;
            this.currentDeckThreshhold = playerData.currentDeckThreshhold;
            this.currentLevel = playerData.currentLevel;
            this.currentKeepLevel = playerData.currentKeepLevel;
            this.previousKeepLevel = playerData.previousKeepLevel;
            this.currentSelectableBuildings = playerData.currentSelectableBuildings;
            this.currentSelectableExtraCards = playerData.currentSelectableExtraCards;
            this.currentSelectableDecks = playerData.currentSelectableDecks;
            this.currentSelectableExtraCardStacks = playerData.currentSelectableExtraCardStacks;
            this.gameOverState = playerData.gameOverState;
            this.hasDeckChoice = playerData.hasDeckChoice;
            this.deckLevels = playerData.deckLevels;
            this.unlockedDecks = playerData.unlockedDecks;
            this.newlyUnlockedBuildings = playerData.newlyUnlockedBuildings;
            this.newlyUnlockedDecks = playerData.newlyUnlockedDecks;
            this.allUnlockedBuildings = playerData.allUnlockedBuildings;
            this.allPlacedBuildings = playerData.allPlacedBuildings;
            this.additionalUnlockedMergedBuildings = playerData.additionalUnlockedMergedBuildings;
            this.gameStats = playerData.gameStats;
            this.notificationEntryDatas = playerData.notificationEntryDatas;
            this.objectives = playerData.objectives;
            this.deckDeterministics = playerData.deckDeterministics;
            this.deckBudgetDeterministics = playerData.deckBudgetDeterministics;
            this.buildingDeterministics = playerData.buildingDeterministics;
            this.extraCategoryDeterministics = playerData.extraCategoryDeterministics;
            this.extraDeterministics = playerData.extraDeterministics;
            // Keeps the synced player data's point count in line with the restored total.
            this.playerData.points = playerData.currentPoints;
            this.turnData = playerData.turnData;
            this.playerGameData = playerData.playerGameData;
            this.choseDeckOrExtraThisTurn = playerData.playerGameData.choseDeckOrExtraForTurn;
            // pteranodon is assigned before CmdSetPoints, so the server receives the hash that was
            // saved with these points.
            this.pteranodon = playerData.pteranodon;
            // Going through the property means a saved true value shows the cheat hint and calls
            // UpdateIsCheating.
            this.IsCheating = playerData.isCheating;

            // Points, cheat flag and hash reach the server in one command.
            CmdSetPoints(currentPoints, IsCheating, pteranodon);

            // Runs the player-data change handling directly after the local writes, then calls
            // CheckUpdatePlayerGameData.
            OnPlayerDataChanged(this.playerData);
            CheckUpdatePlayerGameData();
        }

        /// <summary>
        /// Writes the record into a pooled writer, sends it to clients under the method's name and
        /// returns the writer to the pool.
        /// </summary>
        [ClientRpc]
        public void RpcInitialize(PlayerData playerData)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.Write(playerData);
            SendRPCInternal("System.Void TerraScape.Networking.NetworkPlayer::RpcInitialize(TerraScape.Gameplay.PlayerData)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        #endregion INIT

        /// <summary>
        /// Restores this player from GameData.loadedData. It marks the client ready, applies this
        /// player's saved record, then sets the player up as the local player or reports its
        /// thresholds to the game, and finally attaches the game's handlers.
        /// </summary>
        public void InitializePlayerFromGameData()
        {
            Debug.LogFormat("NETWORK PLAYER: InitializePlayerFromGameData [displayName = {0}, playerId = {1}]",
                playerData.displayName, playerData.playerId);

            // Set before Initialize, which sends CmdSetPoints.
            NetworkClient.ready = true;

            Initialize(GameData.loadedData.GetPlayers());

            if (isLocalPlayer)
            {
                Game.currentGame.InitializeLocalPlayer(this);
            }
            else
            {
                // A remote player's thresholds go to the game through the same handler that
                // onPointsChanged uses.
                Game.currentGame.OnPlayerPointsChanged(this, GetPreviousDeckThreshhold(), GetCurrentDeckThreshhold());
            }

            // Clearing these two delegates first means a repeated call leaves exactly one Game
            // handler on each of them.
            onPlayerListChanged = null;
            onPointsChanged = null;
            onPlayerListChanged += Game.currentGame.OnPlayersListChanged;
            onPointsChanged += Game.currentGame.OnPlayerPointsChanged;
            onIsCheatingChanged += Game.currentGame.OnPlayerIsCheatingChanged;

            // Runs after the handlers are attached.
            UpdatePlayersList();
        }

        /// <summary>
        /// Applies the record whose playerId equals this player's id. A null or empty list applies
        /// a fresh PlayerData instead. Every matching record is applied in order, so with duplicate
        /// ids the last one wins, and with no match nothing changes.
        /// </summary>
        [Client]
        public void Initialize(List<PlayerData> players)
        {
            if (!NetworkClient.active) { Debug.LogWarning("[Client] function 'System.Void TerraScape.Networking.NetworkPlayer::Initialize(System.Collections.Generic.List`1<TerraScape.Gameplay.PlayerData>)' called when client was not active"); return; }

            if (players == null || players.Count == 0)
            {
                Initialize(new PlayerData());
                return;
            }

            foreach (PlayerData player in players)
            {
                if (GetPlayerId().Equals(player.playerId))
                {
                    Initialize(player);
                }
            }
        }

        /// <summary>
        /// Hashes currentPoints times GameData.pteranodonMultiplier and compares the string form
        /// with the stored pteranodon; a mismatch latches IsCheating. For example, if currentPoints
        /// changes without going through SetPoints, the stored hash still matches the old total and
        /// the flag is set. Once the flag is true, the hash is not computed again.
        /// </summary>
        [Client]
        public bool CheckIfPlayerIsCheating()
        {
            if (!NetworkClient.active) { Debug.LogWarning("[Client] function 'System.Boolean TerraScape.Networking.NetworkPlayer::CheckIfPlayerIsCheating()' called when client was not active"); return default; }

            if (!IsCheating)
            {
                Hash128 pteranodonHashOfLocalPoints = Hash128.Compute(currentPoints * GameData.pteranodonMultiplier);
                string pteranodonOfLocalPoints = pteranodonHashOfLocalPoints.ToString();

                IsCheating |= !pteranodon.Equals(pteranodonOfLocalPoints);
            }

            return IsCheating;
        }

        /// <summary>
        /// Marks the game as started locally, tells the server through CmdOnGameStarted with this
        /// player as the argument, and then processes the current player game data.
        /// </summary>
        [Client]
        public void OnGameStarted()
        {
            if (!NetworkClient.active) { Debug.LogWarning("[Client] function 'System.Void TerraScape.Networking.NetworkPlayer::OnGameStarted()' called when client was not active"); return; }

            Debug.LogFormat("NETWORK PLAYER: OnGameStarted [displayName = {0}, playerId = {1}]",
                playerData.displayName, playerData.playerId);

            gameStarted = true;

            CmdOnGameStarted(this);

            OnPlayerGameDataChanged(playerGameData);
        }

        /// <summary>
        /// Writes the player as a network behaviour reference and sends it to the server under this
        /// method's name.
        /// </summary>
        [Command]
        public void CmdOnGameStarted(NetworkPlayer player)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.WriteNetworkBehaviour(player);
            SendCommandInternal("System.Void TerraScape.Networking.NetworkPlayer::CmdOnGameStarted(TerraScape.Networking.NetworkPlayer)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        /// <summary>
        /// Sends a message with no arguments to clients.
        /// </summary>
        [ClientRpc]
        public void RpcOnGameStarted()
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            SendRPCInternal("System.Void TerraScape.Networking.NetworkPlayer::RpcOnGameStarted()", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        /// <summary>
        /// Sends the paused flag to clients.
        /// </summary>
        [ClientRpc]
        public void RpcOnGamePausedForReconnect(bool paused)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.WriteBool(paused);
            SendRPCInternal("System.Void TerraScape.Networking.NetworkPlayer::RpcOnGamePausedForReconnect(System.Boolean)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        /// <summary>
        /// Sends a message with no arguments to clients.
        /// </summary>
        [ClientRpc]
        public void RpcRequestGameStarted()
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            SendRPCInternal("System.Void TerraScape.Networking.NetworkPlayer::RpcRequestGameStarted()", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        /// <summary>
        /// Returns the stored list itself, so a caller that edits it changes this player's deck
        /// levels without any server update.
        /// </summary>
        [Client]
        public List<DeckLevel> GetDeckLevels()
        {
            if (!NetworkClient.active) { Debug.LogWarning("[Client] function 'System.Collections.Generic.List`1<TerraScape.Configs.DeckLevel> TerraScape.Networking.NetworkPlayer::GetDeckLevels()' called when client was not active"); return default; }
            return deckLevels;
        }

        [Client]
        public int GetCurrentLevel()
        {
            if (!NetworkClient.active) { Debug.LogWarning("[Client] function 'System.Int32 TerraScape.Networking.NetworkPlayer::GetCurrentLevel()' called when client was not active"); return default; }
            return currentLevel;
        }

        /// <summary>
        /// Delegates to SetCurrentLevel, so a result below zero is clamped. For example, level 2
        /// with step -5 gives 0.
        /// </summary>
        [Client]
        public int AddToCurrentLevel(int step = 1)
        {
            if (!NetworkClient.active) { Debug.LogWarning("[Client] function 'System.Int32 TerraScape.Networking.NetworkPlayer::AddToCurrentLevel(System.Int32)' called when client was not active"); return default; }
            return SetCurrentLevel(currentLevel + step);
        }

        /// <summary>
        /// Moves the current threshold into previous, clamps the level at zero and looks up the new
        /// threshold for that level with the default speed multiplier. It then refreshes points and
        /// game data and sends the level to the server. Repeating the same level still shifts the
        /// thresholds: with previous 50 and current 120, previous becomes 120, while current is
        /// looked up again for the unchanged level.
        /// </summary>
        [Client]
        public int SetCurrentLevel(int level)
        {
            if (!NetworkClient.active) { Debug.LogWarning("[Client] function 'System.Int32 TerraScape.Networking.NetworkPlayer::SetCurrentLevel(System.Int32)' called when client was not active"); return default; }

            this.previousDeckThreshhold = this.currentDeckThreshhold;
            this.currentLevel = Mathf.Max(level, 0);
            this.currentDeckThreshhold = GameHelper.GetDeckThreshholdForLevel(currentLevel, GameData.defaultGameSpeedPointsMultiplier);

            Debug.LogFormat("NETWORK PLAYER: SetCurrentLevel {0}", this.currentLevel);

            UpdatePoints(currentPoints, this.previousDeckThreshhold, this.currentDeckThreshhold);
            CheckUpdatePlayerGameData();
            CmdSetCurrentLevel(this.currentLevel);

            return this.currentLevel;
        }

        /// <summary>
        /// Sends the level to the server as a single int.
        /// </summary>
        [Command]
        void CmdSetCurrentLevel(int level)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.WriteInt(level);
            SendCommandInternal("System.Void TerraScape.Networking.NetworkPlayer::CmdSetCurrentLevel(System.Int32)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        /// <summary>
        /// Stores the flag and calls CheckUpdatePlayerGameData; no command is sent from here.
        /// </summary>
        [Client]
        public void SetChoseDeckOrExtraThisTurn(bool chose)
        {
            if (!NetworkClient.active) { Debug.LogWarning("[Client] function 'System.Void TerraScape.Networking.NetworkPlayer::SetChoseDeckOrExtraThisTurn(System.Boolean)' called when client was not active"); return; }

            this.choseDeckOrExtraThisTurn = chose;

            CheckUpdatePlayerGameData();
        }

        [Client]
        public bool GetChoseDeckOrExtraThisTurn()
        {
            if (!NetworkClient.active) { Debug.LogWarning("[Client] function 'System.Boolean TerraScape.Networking.NetworkPlayer::GetChoseDeckOrExtraThisTurn()' called when client was not active"); return default; }
            return choseDeckOrExtraThisTurn;
        }

        [Client]
        public int GetCurrentPoints()
        {
            if (!NetworkClient.active) { Debug.LogWarning("[Client] function 'System.Int32 TerraScape.Networking.NetworkPlayer::GetCurrentPoints()' called when client was not active"); return default; }
            return currentPoints;
        }

        /// <summary>
        /// Checks the stored hash against the old total before replacing it. It then stores the new
        /// total with a fresh hash and sends points, flag and hash to the server. For example, if
        /// the stored hash is for 40 but currentPoints was changed to 90 elsewhere, SetPoints(100)
        /// sets the cheat flag and then stores 100 with its own hash.
        /// </summary>
        [Client]
        public void SetPoints(int points)
        {
            if (!NetworkClient.active) { Debug.LogWarning("[Client] function 'System.Void TerraScape.Networking.NetworkPlayer::SetPoints(System.Int32)' called when client was not active"); return; }

            Hash128 newPterandonHashOfLocalPoints = Hash128.Compute(currentPoints * GameData.pteranodonMultiplier);
            string newPterandonOfLocalPoints = newPterandonHashOfLocalPoints.ToString();

            IsCheating |= !pteranodon.Equals(newPterandonOfLocalPoints);

            this.currentPoints = points;

            // The new hash comes from the argument, so it matches currentPoints at the next check.
            Hash128 pteranodonHashOfLocalPoints = Hash128.Compute(points * GameData.pteranodonMultiplier);
            this.pteranodon = pteranodonHashOfLocalPoints.ToString();

            Debug.LogFormat("NETWORK PLAYER: SetPoints {0}", this.currentPoints);

            UpdatePoints(currentPoints, this.previousDeckThreshhold, this.currentDeckThreshhold);
            CmdSetPoints(this.currentPoints, IsCheating, pteranodon);
        }

        /// <summary>
        /// Writes points, flag and stegoraur in that order and sends them to the server.
        /// </summary>
        [Command]
        void CmdSetPoints(int points, bool isCheating, string stegoraur)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.WriteInt(points);
            writer.WriteBool(isCheating);
            writer.WriteString(stegoraur);
            SendCommandInternal("System.Void TerraScape.Networking.NetworkPlayer::CmdSetPoints(System.Int32,System.Boolean,System.String)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        /// <summary>
        /// Adds a signed amount through SetPoints, which does the hash check and the server update.
        /// UpdatePoints then runs once more with the same values.
        /// </summary>
        [Client]
        public void AddPoints(int points)
        {
            if (!NetworkClient.active) { Debug.LogWarning("[Client] function 'System.Void TerraScape.Networking.NetworkPlayer::AddPoints(System.Int32)' called when client was not active"); return; }

            SetPoints(currentPoints + points);
            UpdatePoints(currentPoints, previousDeckThreshhold, currentDeckThreshhold);
        }

        [Client]
        public int GetCurrentDeckThreshhold()
        {
            if (!NetworkClient.active) { Debug.LogWarning("[Client] function 'System.Int32 TerraScape.Networking.NetworkPlayer::GetCurrentDeckThreshhold()' called when client was not active"); return default; }
            return currentDeckThreshhold;
        }

        [Client]
        public int GetPreviousDeckThreshhold()
        {
            if (!NetworkClient.active) { Debug.LogWarning("[Client] function 'System.Int32 TerraScape.Networking.NetworkPlayer::GetPreviousDeckThreshhold()' called when client was not active"); return default; }
            return previousDeckThreshhold;
        }

        /// <summary>
        /// Width of the current level band. For example, previous 50 and current 120 give 70.
        /// </summary>
        [Client]
        public int GetCurrentDeckThreshholdRange()
        {
            if (!NetworkClient.active) { Debug.LogWarning("[Client] function 'System.Int32 TerraScape.Networking.NetworkPlayer::GetCurrentDeckThreshholdRange()' called when client was not active"); return default; }
            return currentDeckThreshhold - previousDeckThreshhold;
        }

        /// <summary>
        /// Returns the first entry for the deck type. Without an entry it returns a new DeckLevel
        /// at level 0, which is not added to the list.
        /// </summary>
        [Client]
        public DeckLevel GetCurrentDeckDeckLevel(DeckType deckType)
        {
            if (!NetworkClient.active) { Debug.LogWarning("[Client] function 'TerraScape.Configs.DeckLevel TerraScape.Networking.NetworkPlayer::GetCurrentDeckDeckLevel(TerraScape.Configs.DeckType)' called when client was not active"); return default; }

            for (int i = 0; i < deckLevels.Count; i++)
            {
                if (deckLevels[i].deckType == deckType)
                {
                    return deckLevels[i];
                }
            }

            return new DeckLevel(deckType, 0);
        }

        /// <summary>
        /// Uses the stored level when the player has an entry for the deck. Otherwise it uses the
        /// deck's configured StartDeckLevel, not the 0 that GetCurrentDeckDeckLevel would give.
        /// </summary>
        [Client]
        public int GetCurrentDeckLevel(DeckType deckType)
        {
            if (!NetworkClient.active) { Debug.LogWarning("[Client] function 'System.Int32 TerraScape.Networking.NetworkPlayer::GetCurrentDeckLevel(TerraScape.Configs.DeckType)' called when client was not active"); return default; }

            DeckLevel deckLevel = GetCurrentDeckDeckLevel(deckType);
            if (deckLevels.Exists(d => d.deckType == deckType)) return deckLevel.level;

            return Configurations._configs.decks.GetDeckByType(deckType).StartDeckLevel;
        }

        /// <summary>
        /// Raises the level of the building's main deck by points. An existing entry is replaced by
        /// a new DeckLevel at level plus points; a missing one is added at the configured
        /// StartDeckLevel plus points. For example, StartDeckLevel 1 with no entry and points 2
        /// adds level 3. Either way the whole list is sent to the server, and a building whose main
        /// deck is None changes nothing and returns null.
        /// </summary>
        [Client]
        public DeckLevel IncreaseDeckLevel(Building building, int points)
        {
            if (!NetworkClient.active) { Debug.LogWarning("[Client] function 'TerraScape.Configs.DeckLevel TerraScape.Networking.NetworkPlayer::IncreaseDeckLevel(TerraScape.Configs.Building,System.Int32)' called when client was not active"); return default; }

            if (building.MainBuildingInDeck != DeckType.None)
            {
                DeckType deckType = building.MainBuildingInDeck;
                int deckIndexInPlayer = -1;
                for (int i = 0; i < deckLevels.Count; i++)
                {
                    if (deckLevels[i].deckType == deckType)
                    {
                        deckIndexInPlayer = i;
                        break;
                    }
                }

                if (deckIndexInPlayer > -1)
                {
                    DeckLevel tmpDeckLevel = deckLevels[deckIndexInPlayer];
                    int newLevel = tmpDeckLevel.level + points;
                    // A new object replaces the list entry; the old DeckLevel is not edited in
                    // place.
                    DeckLevel newDeckLevel = new DeckLevel(tmpDeckLevel.deckType, newLevel);
                    this.deckLevels[deckIndexInPlayer] = newDeckLevel;

                    CmdIncreaseDeckLevel(this.deckLevels);

                    return newDeckLevel;
                }

                int startDeckLevel = Configurations._configs.decks.GetDeckByType(deckType).StartDeckLevel;
                DeckLevel deckLevel = new DeckLevel(deckType, startDeckLevel + points);
                this.deckLevels.Add(deckLevel);

                CmdIncreaseDeckLevel(this.deckLevels);

                return deckLevel;
            }

            return null;
        }

        /// <summary>
        /// Sends the whole deck level list to the server.
        /// </summary>
        [Command]
        void CmdIncreaseDeckLevel(List<DeckLevel> deckLevels)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.WriteList<DeckLevel>(deckLevels);
            SendCommandInternal("System.Void TerraScape.Networking.NetworkPlayer::CmdIncreaseDeckLevel(System.Collections.Generic.List`1<TerraScape.Configs.DeckLevel>)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        /// <summary>
        /// Shifts the current keep level into previous before storing the new one, then sends both
        /// values to the server.
        /// </summary>
        [Client]
        public void SetCurrentKeepLevel(int level)
        {
            if (!NetworkClient.active) { Debug.LogWarning("[Client] function 'System.Void TerraScape.Networking.NetworkPlayer::SetCurrentKeepLevel(System.Int32)' called when client was not active"); return; }

            this.previousKeepLevel = this.currentKeepLevel;
            this.currentKeepLevel = level;

            CheckUpdatePlayerGameData();
            CmdSetCurrentKeepLevel(this.currentKeepLevel, this.previousKeepLevel);
        }

        [Command]
        void CmdSetCurrentKeepLevel(int currentKeepLevel, int previousKeepLevel)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.WriteInt(currentKeepLevel);
            writer.WriteInt(previousKeepLevel);
            SendCommandInternal("System.Void TerraScape.Networking.NetworkPlayer::CmdSetCurrentKeepLevel(System.Int32,System.Int32)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        [Client]
        public int GetCurrentKeepLevel()
        {
            if (!NetworkClient.active) { Debug.LogWarning("[Client] function 'System.Int32 TerraScape.Networking.NetworkPlayer::GetCurrentKeepLevel()' called when client was not active"); return default; }
            return currentKeepLevel;
        }

        /// <summary>
        /// Overwrites only the previous keep level; the current one stays as it is.
        /// </summary>
        [Client]
        public void SetPreviousKeepLevel(int level)
        {
            if (!NetworkClient.active) { Debug.LogWarning("[Client] function 'System.Void TerraScape.Networking.NetworkPlayer::SetPreviousKeepLevel(System.Int32)' called when client was not active"); return; }

            this.previousKeepLevel = level;

            CmdSetPreviousKeepLevel(this.previousKeepLevel);
        }

        [Command]
        void CmdSetPreviousKeepLevel(int previousKeepLevel)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.WriteInt(previousKeepLevel);
            SendCommandInternal("System.Void TerraScape.Networking.NetworkPlayer::CmdSetPreviousKeepLevel(System.Int32)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        [Client]
        public int GetPreviousKeepLevel()
        {
            if (!NetworkClient.active) { Debug.LogWarning("[Client] function 'System.Int32 TerraScape.Networking.NetworkPlayer::GetPreviousKeepLevel()' called when client was not active"); return default; }
            return previousKeepLevel;
        }

        [Client]
        public List<DeckType> GetUnlockedDecks()
        {
            if (!NetworkClient.active) { Debug.LogWarning("[Client] function 'System.Collections.Generic.List`1<TerraScape.Configs.DeckType> TerraScape.Networking.NetworkPlayer::GetUnlockedDecks()' called when client was not active"); return default; }
            return unlockedDecks;
        }

        /// <summary>
        /// Works on a copy, so the stored list is untouched; List.Remove drops only the first Keep
        /// entry.
        /// </summary>
        [Client]
        public List<DeckType> GetUnlockedDecksWithoutKeep()
        {
            if (!NetworkClient.active) { Debug.LogWarning("[Client] function 'System.Collections.Generic.List`1<TerraScape.Configs.DeckType> TerraScape.Networking.NetworkPlayer::GetUnlockedDecksWithoutKeep()' called when client was not active"); return default; }

            List<DeckType> unlockedDecksWithoutKeep = new List<DeckType>(unlockedDecks);
            if (unlockedDecksWithoutKeep.Contains(DeckType.Keep))
            {
                unlockedDecksWithoutKeep.Remove(DeckType.Keep);
            }

            return unlockedDecksWithoutKeep;
        }

        /// <summary>
        /// Stores a copy of the argument, so later changes to the caller's list do not reach this
        /// player.
        /// </summary>
        [Client]
        public void SetUnlockedDecks(List<DeckType> unlockedDecks)
        {
            if (!NetworkClient.active) { Debug.LogWarning("[Client] function 'System.Void TerraScape.Networking.NetworkPlayer::SetUnlockedDecks(System.Collections.Generic.List`1<TerraScape.Configs.DeckType>)' called when client was not active"); return; }

            this.unlockedDecks = new List<DeckType>(unlockedDecks);

            CmdSetUnlockedDecks(this.unlockedDecks);
        }

        [Command]
        void CmdSetUnlockedDecks(List<DeckType> unlockedDecks)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.WriteList<DeckType>(unlockedDecks);
            SendCommandInternal("System.Void TerraScape.Networking.NetworkPlayer::CmdSetUnlockedDecks(System.Collections.Generic.List`1<TerraScape.Configs.DeckType>)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        /// <summary>
        /// Sends the player id and the deck to the server; the deck is written with the DeckType
        /// writer from NetworkReadWriteFunctions.
        /// </summary>
        [Command]
        void CmdAddNewlyUnlockedDeck(string playerId, DeckType unlockedDeck)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.WriteString(playerId);
            NetworkReadWriteFunctions.WriteDeckType(writer, unlockedDeck);
            SendCommandInternal("System.Void TerraScape.Networking.NetworkPlayer::CmdAddNewlyUnlockedDeck(System.String,TerraScape.Configs.DeckType)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        /// <returns> all unlocked decks </returns>
        [Client]
        public List<DeckType> AddUnlockedDeck(DeckType unlockedDeck)
        {
            // Adds the deck only when it is not already in the list; only then are the full list
            // and the single new deck sent to the server. CheckUpdatePlayerGameData runs in both
            // cases, and the returned list is the stored one, not a copy.
            if (!NetworkClient.active) { Debug.LogWarning("[Client] function 'System.Collections.Generic.List`1<TerraScape.Configs.DeckType> TerraScape.Networking.NetworkPlayer::AddUnlockedDeck(TerraScape.Configs.DeckType)' called when client was not active"); return default; }

            if (!unlockedDecks.Contains(unlockedDeck))
            {
                unlockedDecks.Add(unlockedDeck);
                CmdSetUnlockedDecks(unlockedDecks);
                CmdAddNewlyUnlockedDeck(playerData.playerId, unlockedDeck);
            }

            CheckUpdatePlayerGameData();

            return unlockedDecks;
        }
    }
}
