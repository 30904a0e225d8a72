/*
 * Drives the start of a game session and the local player's turn flow. Awake registers the first
 * instance as the shared current game and creates a network manager if none exists. Initialize
 * resets session state, pauses the game and starts a host unless a client or server is already
 * running. When the networked local player arrives, InitializeLocalPlayer picks the map info and
 * defers to LateStartLocalGame, which sets up the menu for the game mode, checks deck selection
 * and starts map generation. The grid's completion callback places saved objects, schedules
 * merged-building unlocks one frame later and unpauses, while the turn methods at the end drive
 * the multiplayer end-turn controls.
 */
using Mirror;
using System;
using System.Collections;
using System.Collections.Generic;
using TerraScape.Animations;
using TerraScape.Buildings;
using TerraScape.Configs;
using TerraScape.HintSystem;
using TerraScape.Map;
using TerraScape.Networking;
using TerraScape.Objectives;
using TerraScape.PlayerProfile;
using TerraScape.SeasonalEvents;
using TerraScape.Settings;
using TerraScape.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using NetworkManager = TerraScape.Networking.NetworkManager;

namespace TerraScape.Gameplay {
    public partial class Game : MonoBehaviour {
        /// <summary>
        /// Shared access point to the instance set in Awake. Because Awake only assigns it while it
        /// is still null, it keeps pointing at the first Game that woke up.
        /// </summary>
        public static Game currentGame { get => _game; }
        private static Game _game;

        /// <summary>
        /// Filled from GameData.loadedData in StartLocalGame. It is serialized so the loaded data
        /// can be inspected on the component.
        /// </summary>
        [SerializeField]
        private GameData gameData;
        public bool deckSelectionTriggered { get; private set; } = false;
        public bool rollNewRandomDecks { get; private set; } = false;
        public bool isNewDeckSelection { get; private set; } = false;
        public bool InternalUpdatePreview { get; set; } = false;
        /// <summary>
        /// Converts currentPreview to bool through its implicit conversion, so it reads true while
        /// a preview is held. BuildingPreview exposes the same object directly.
        /// </summary>
        public bool HasBuildingPreview { get { return currentPreview; } }
        public BuildingPreview BuildingPreview { get { return currentPreview; } }
        public ExtraCard ExtraCard { get { return currentExtraCard; } }
        public MapMarker MapMarker { get { return currentMarker; } }
        public MapPing MapPing { get { return currentPing; } }

        /// <summary>
        /// These three counts stay zero until OnMapCreationCompleted fills them from
        /// hexGrid.GetCellCount.
        /// </summary>
        public int BuildableCells { get { return buildableCells; } }
        public int BuildableLandCells { get { return buildableLandCells; } }
        public int BuildableWaterCells { get { return buildableWaterCells; } }

        [Header("Networking")]
        [SerializeField]
        private Mirror.NetworkManager networkManagerPrefab = null;
        [SerializeField]
        private GameNetworking gameNetworkingPrefab = null;
        /// <summary>
        /// Assigned in InitializeLocalPlayer. The turn methods check it for null because they can
        /// be called before that happens.
        /// </summary>
        public NetworkPlayer localPlayer = null;

        [Header("World")]
        [SerializeField]
        public HexGrid hexGrid = null;
        [Header("Buildings")]
        [SerializeField]
        private Transform buildingsContainer = null;
        /// <summary>
        /// FormerlySerializedAs keeps values saved under the name pointsAndReachAnimation, so
        /// existing scenes and prefabs still fill this field.
        /// </summary>
        [SerializeField]
        [FormerlySerializedAs("pointsAndReachAnimation")]
        public PointsAndReachAnimation pointsAndReachAnimationPrefab = null;
        /// <summary>
        /// Instantiated once, as the last step of InitializeBuiltObjects.
        /// </summary>
        [SerializeField]
        private PreviewReach previewReachPrefab = null;


        [Header("Menu")]
        [SerializeField]
        public GameMenu gameMenu = null;

        /// <summary>
        /// Captured in Initialize. It is SeasonalEventType.None when no SeasonalEventManager
        /// exists.
        /// </summary>
        SeasonalEventType currentSeasonalEventType;

        /// <summary>
        /// Set in InitializeLocalPlayer and left null in Challenge mode. Any code that dereferences
        /// it has to run outside Challenge, as the Free-mode finish-button check does.
        /// </summary>
        public Configs.Map currentMapInfo;

        int currentPreviewPoints = 0;
        /// <summary>
        /// Nullable. StartLocalPlayerNextTurn fires onGetsTurnActive only when this holds a value.
        /// </summary>
        BuildingData? currentBuildingData = null;
        ExtraCard currentExtraCard = null;
        BuildingPreview currentPreview = null;
        Rotation currentRotation = default;
        MapMarker currentMarker = null;
        MapMarkerType currentRadialMarkerType = MapMarkerType.None;
        MapMarkerColorType currentMarkerColorType = MapMarkerColorType.Yellow;

        MapPing currentPing = null;

        int buildableCells = 0;
        int buildableLandCells = 0;
        int buildableWaterCells = 0;

        /// <summary>
        /// Tracks whether the current preview is snapped; it belongs to the preview state held in
        /// the fields above.
        /// </summary>
        bool previewSnapped = false;

        /// <summary>
        /// Invoked once at the end of LateStartLocalGame. ForceCheckAndHandleGameOverState is
        /// attached for that single call only.
        /// </summary>
        public Action onLateStartLocalGame;
        public Action onLocalPlayerInitialized;
        /// <summary>
        /// Invoked once from OnMapCreationCompleted, after saved objects are placed and the player
        /// has been told the game started.
        /// </summary>
        public Action onGameInitializationComplete;
        public Action<Building, LegendaryBuildingType> onCreatePreview;
        public Action onDeselectPreview;
        public Action<BuildingPreview, Building, LegendaryBuildingType, Map.HexCell> onShowPreview;
        public Action<BuildingPreview, Building, Map.HexCell> onHidePreview;
        public Action<Building, LegendaryBuildingType> onGetsTurnActive;
        public Action<Building, LegendaryBuildingType> onChangesByOtherPlayer;
        public Action<Building, int> onPlayerBuildingBuilt;
        public Action<Building, int> onPlayerUndoBuilding;
        public Action<PlayerAction> onUpdatePlayerAction;
        public Action<PlayerAction> onUndoPlayerAction;
        public Action<DeckType> onDeckUnlockedUpdateGlossary;
        public Action<BuildingType> onBuildingUnlockedUpdateGlossary;

        PlayerAction _lastPlayerAction;
        /// <summary>
        /// Once a GameOver action has been stored, every later assignment is ignored. The event
        /// then stays silent and the undo button is not refreshed. Example: with GameOver stored,
        /// assigning a build action leaves GameOver in place and fires nothing.
        /// </summary>
        private PlayerAction lastPlayerAction {
            get => _lastPlayerAction; set {
                if (_lastPlayerAction == null || _lastPlayerAction.actionType != PlayerAction.PlayerActionType.GameOver) {
                    _lastPlayerAction = value;
                    onUpdatePlayerAction?.Invoke(_lastPlayerAction);
                    UpdateUndoButtonState();
                }
            }
        }

        bool isUndoBlocked = false;
        /// <summary>
        /// The undo button is refreshed only when the value actually changes. Setting the same
        /// value twice therefore does nothing the second time.
        /// </summary>
        public bool IsUndoBlocked {
            get => isUndoBlocked; set {
                if (value != isUndoBlocked) {
                    isUndoBlocked = value;
                    UpdateUndoButtonState();
                }
            }
        }

        bool isBuildingBlocked = false;

        /// <summary>
        /// Computed in Initialize as a mask covering every layer except UI.
        /// </summary>
        LayerMask ignoreInputLayers;

        /// <summary>
        /// The first Game to wake becomes currentGame, and later instances never replace it. A
        /// network manager is created only if the static reference is empty, so a second Game does
        /// not spawn a second manager.
        /// </summary>
        private void Awake() {
            if (_game == null) {
                _game = this;
            }

            if (NetworkManager._networkManager == null) {
                Instantiate(networkManagerPrefab);
            }
        }

        void Start() {

        }

        /// <summary>
        /// Runs the setup steps in a fixed order: reset XP, locate the grid, clear the over flag,
        /// pause, build the input mask, apply settings, read the seasonal event, then start
        /// networking. The game stays paused until OnMapCreationCompleted calls SetPaused(false).
        /// </summary>
        public void Initialize() {
            Debug.Log($"GAME - Initialize");

            GameOver.ResetXp(ThemeType.Default);

            if (hexGrid == null) {
                hexGrid = GameObject.Find("Hex Grid").GetComponent<HexGrid>();
            }

            CurrentSettings.isOver = false;
            GameManager.SetPaused(true);
            // NameToLayer gives the UI layer's index, 1 << sets that single bit, and ~ inverts it.
            // Example: if UI is layer 5, the mask has every bit set except bit 5.
            ignoreInputLayers = ~(1 << LayerMask.NameToLayer("UI"));

            // Needs EscMenuPanel.Instance and its settings panel to exist already, because the
            // audio mixer is taken from there.
            CurrentSettings.ApplyAllCurrentSettings(EscMenuPanel.Instance.SettingsPanel.audioMixer);
            currentSeasonalEventType = (SeasonalEventManager.Instance != null) ? SeasonalEventManager.Instance.CurrentSeasonalEventType : SeasonalEventType.None;
            InitializeNetwork();
        }
        /// <summary>
        /// A host is started only when neither a client nor a server is active, so a joining client
        /// or an already running host skips that part. On a SocketException it retries on ports
        /// 7778 and then 7779 before giving up.
        /// </summary>
        public void InitializeNetwork() {
            Debug.Log($"GAME - InitializeNetwork");


            Instantiate(gameNetworkingPrefab);

            // If this check is false, only the GameNetworking instance above is created and no
            // transport is touched.
            if (!NetworkClient.active && !NetworkServer.active) {
                Debug.Log($"GAME - InitializeNetwork: server not active");

                try {
                    // Create a host
                    Debug.Log($"GAME - InitializeNetwork: start host...");
                    NetworkManager._networkManager.StartHost();
                }
                catch (System.Net.Sockets.SocketException e) {

                    // The transport is read from the network manager's own object. The failed host
                    // and the transport's server are stopped before the port changes, so the retry
                    // starts from a stopped state.
                    kcp2k.KcpTransport originalTransport = NetworkManager._networkManager.GetComponent<kcp2k.KcpTransport>();
                    NetworkManager._networkManager.StopHost();
                    originalTransport.ServerStop();

                    Debug.LogWarningFormat("GAME - SOCKET EXCEPTION: cannot use port 7777 trying to switch to 7778\n", e);

                    try {
                        // Setting Port before StartHost makes the retry bind to the next port. The
                        // same stop-and-reassign pattern repeats one level deeper for 7779.
                        originalTransport.Port = 7778;
                        NetworkManager._networkManager.StartHost();
                    }
                    catch (System.Net.Sockets.SocketException e2) {

                        NetworkManager._networkManager.StopHost();
                        originalTransport.ServerStop();

                        Debug.LogWarningFormat("GAME - SOCKET EXCEPTION: cannot use port 7778 trying to switch to 7779\n", e2);

                        try {
                            originalTransport.Port = 7779;
                            NetworkManager._networkManager.StartHost();
                        }
                        catch (System.Net.Sockets.SocketException e3) {

                            // After the third failure the host and transport are stopped and the
                            // exception is logged. The method then returns normally with no host
                            // running, and the caller is not told.
                            NetworkManager._networkManager.StopHost();
                            originalTransport.ServerStop();

                            Debug.LogWarningFormat("GAME - SOCKET EXCEPTION: cannot use port 7777, 7778 or 7779\n", e3);

                            Debug.LogException(e3);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the map info from the loaded map size and shape, notifies listeners, then starts
        /// the local game. Both steps depend on the local player already being set.
        /// </summary>
        public void InitializeLocalPlayer(NetworkPlayer localPlayer) {
            Debug.LogFormat("GAME: InitializeLocalPlayer {0} ({1})", localPlayer.playerData.displayName, localPlayer.playerData.playerId);

            this.localPlayer = NetworkClient.localPlayer.GetComponent<NetworkPlayer>();
            this.localPlayer = localPlayer;

            // Size and shape select a map configuration. CreateLevelTables receives both the
            // default and the loaded game-speed multipliers. Challenge mode skips this and leaves
            // currentMapInfo null.
            MapSize mapSize = GameData.loadedData.GetCurrentMapSize();
            MapShape mapShape = GameData.loadedData.GetCurrentMapShape();

            if (GameData.loadedData.GetCurrentGameMode() != GameMode.Challenge) {
                currentMapInfo = Configs.Configurations._configs.mapInfos.GetMapBySizeAndShape(mapSize, mapShape);
                currentMapInfo.CreateLevelTables(GameData.defaultGameSpeedPointsMultiplier, GameData.loadedData.gameSpeedPointsMultiplier);
            }
            else {
                currentMapInfo = null;
            }

            // Subscribers run before StartLocalGame, so they already see localPlayer and
            // currentMapInfo set.
            onLocalPlayerInitialized?.Invoke();

            StartLocalGame();
        }

        /// <summary>
        /// Copies the loaded data into the serialized field and defers the rest of the startup to a
        /// coroutine.
        /// </summary>
        public void StartLocalGame() {
            gameData = GameData.loadedData;
            Debug.LogFormat("GAME: StartLocalGame");

            StartCoroutine(LateStartLocalGame());
        }

        /// <summary>
        /// Waits until the end of the current frame, then initializes the UI, the UI-dependent data
        /// and finally the map. The menu must exist before CheckAllowNewDeckSelection runs in
        /// InitializeUIDependentData.
        /// </summary>
        IEnumerator LateStartLocalGame() {
            // run on next frame
            yield return new WaitForEndOfFrame();

            // Initialize UI before map generation
            InitializeUiElements();

            // Initialize dependendat objects
            InitializeUIDependentData();

            // Initialize Map
            InitializeMap();

            // Update before setPaused
            onLateStartLocalGame += ForceCheckAndHandleGameOverState;
            // The handler added just before this call runs after every existing subscriber,
            // because += appends to the delegate. It is removed right afterwards so repeated
            // startups do not stack copies.
            onLateStartLocalGame?.Invoke();
            onLateStartLocalGame -= ForceCheckAndHandleGameOverState;
        }

        /// <summary>
        /// Uses one branch for Free and multiplayer, one for Challenge and one for Sandbox. Each
        /// branch fills the menu's cards, points panel, notifications, rating panel, undo button
        /// and marker panel in its own way. The finish-button and cheat-hint steps at the end run
        /// for every mode.
        /// </summary>
        void InitializeUiElements() {
            Debug.LogFormat("GAME: InitializeUiElements");

            if (GameData.loadedData.GetCurrentGameMode() == GameMode.Free || GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerVS
                || GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop) {

                gameMenu.Initialize();

                // OnDeckSelectionsChange is handed to the points panel as its callback for deck
                // selection changes.
                gameMenu.InitializePointsPanel(localPlayer.GetCurrentPoints(), OnDeckSelectionsChange);
                gameMenu.SetCurrentSelectableBuildings(localPlayer.GetCurrentSelectableBuildings());
                gameMenu.SetCurrentSelectableExtraCards(localPlayer.GetCurrentSelectableExtraCards());
                gameMenu.SetDeckAndKeepButtonActive(true);
                gameMenu.SetLeftDeckSelections(localPlayer.GetNumberOfLeftDeckSelections());

                gameMenu.InitNotificationPanel();
                gameMenu.SetUpgradeKeepNotificationPanelLevel(localPlayer.GetCurrentKeepLevel());

                gameMenu.AddNotificationsEntries(localPlayer.GetNotificationEntryData());

                gameMenu.InitializeMapRatingPanel(true);
                gameMenu.InitializeDeckTreePanel();
                MapMarkerPanelVertical.Instance.Initialize();

                // Initialize decktree
                foreach (DeckLevel deckLevel in localPlayer.GetDeckLevels()) {
                    gameMenu.AddDeckProgress(deckLevel);
                }

                // In Free mode this panel is shown or hidden by the multiplayer check and is then
                // explicitly hidden again further down.
                gameMenu.ShowMultiplayerPanel(GameData.loadedData.IsCurrentGameModeMultiplayer());

                if (GameData.loadedData.GetCurrentGameMode() == GameMode.Free) {
                    // Initialize map tier progress
                    MapTier currentMapTier = GameHelper.GetCurrentTargetTierFromPoints(localPlayer.GetCurrentPoints(), GameData.defaultGameSpeedPointsMultiplier);
                    gameMenu.InitializeTargetMapTier(localPlayer.GetCurrentPoints(), currentMapTier);

                    // Free play enables undo according to the enableUndoInFreePlay setting, with
                    // UndoLastPlayerAction as the click handler.
                    gameMenu.InitializeUndoButton(GameSettings.gameSettings.enableUndoInFreePlay, UndoLastPlayerAction);

                    gameMenu.ShowMultiplayerPanel(false);

                    CheckNewDeckChoice(localPlayer.GetCurrentPoints(), false);
                }
                else if (GameData.loadedData.IsCurrentGameModeMultiplayer()) {
                    // VS shows a fixed point goal from the loaded data. Coop instead shows tier
                    // progress the same way Free mode does.
                    if (GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerVS) {
                        gameMenu.SetTargetMapPoints(GameData.loadedData.GetMultiplayerMapGoal());
                    }
                    else if (GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop) {
                        MapTier currentMapTier = GameHelper.GetCurrentTargetTierFromPoints(localPlayer.GetCurrentPoints(), GameData.defaultGameSpeedPointsMultiplier);
                        gameMenu.InitializeTargetMapTier(localPlayer.GetCurrentPoints(), currentMapTier);
                    }

                    // check and allow deck selection at game start
                    CheckAllowNewDeckSelection(localPlayer.GetCurrentPoints());

                    // disable all building possibilities till it is the own player's turn
                    SetMultiplayerConponentsInteractable(false);
                    // Undo is always disabled in multiplayer and gets no handler.
                    gameMenu.InitializeUndoButton(false, null);

                    // Multiplayer also resets the log panel, clears all hints and switches
                    // tutorial hints off.
                    LogPanel.instance.Initialize();
                    GlobalHintManager.Clear();
                    GlobalHintManager.SetHintTypeState(HintType.Tutorial, false);
                }
            }
            else if (GameData.loadedData.GetCurrentGameMode() == GameMode.Challenge) {
                // Card availability comes from the challenge definition minus what the player has
                // already built. A resumed challenge therefore continues with the remaining cards.
                ChallengeData challengeData = GameData.loadedData.challengeData;

                var challengeSO = GameManager.GetChallengeById(challengeData.challengeId);

                // setup unlocked decks header
                List<DeckType> unlockedDecks = new();

                // setup unlocked buildings
                List<BuildingStack> buildingStacks = new(challengeData.buildings);

                // Each listed building marks its main deck as unlocked once; the Contains check
                // prevents duplicates and DeckType.None is skipped. The building itself is also
                // marked unlocked.
                foreach (BuildingStack bs in buildingStacks) {
                    DeckType deck = Configs.Configurations._configs.buildings.GetBuildingByType(bs.buildingType).MainBuildingInDeck;
                    if (deck != DeckType.None && !unlockedDecks.Contains(deck)) {
                        unlockedDecks.Add(deck);
                    }

                    localPlayer.AddToAllUnlockedBuildings(bs.buildingType);
                }

                // deduct already built buildings from buildingStacks
                foreach (BuiltBuilding bb in localPlayer.GetBuiltBuildings()) {
                    // Called with -1 once for every built entry, so a type built twice is passed
                    // -1 twice. Built buildings are also marked unlocked, even if the challenge
                    // list does not contain them.
                    buildingStacks.AddOrRemoveBuilding(bb.buildingType, bb.legendaryBuildingType, -1);

                    localPlayer.AddToAllUnlockedBuildings(bb.buildingType);
                }

                // setup unlocked extras
                List<CardStack> extraStacks = new(challengeData.extras);

                // deduct already built extras from extraStacks
                foreach (BuiltExtra be in localPlayer.GetBuiltExtras()) {
                    // Extras already placed are deducted from the extra stacks in the same way,
                    // with -1 per built extra.
                    extraStacks.AddOrRemoveExtra(be.extraType, -1);
                }

                // Unlike the Free branch, the menu is initialized here only after the stacks have
                // been computed.
                gameMenu.Initialize();
                gameMenu.SetChallengeInfo(challengeSO);

                localPlayer.SetCurrentSelectableBuildings(buildingStacks);
                localPlayer.SetCurrentSelectableExtraCards(extraStacks);
                localPlayer.SetUnlockedDecks(unlockedDecks);

                gameMenu.SetCurrentSelectableBuildings(localPlayer.GetCurrentSelectableBuildings());
                gameMenu.SetCurrentSelectableExtraCards(localPlayer.GetCurrentSelectableExtraCards());
                // Only the Challenge branch sorts the cards after filling them in.
                gameMenu.SortCards();

                gameMenu.InitializePointsPanel(localPlayer.GetCurrentPoints());
                // The challenge's target is the point value needed for the Gold ranking.
                gameMenu.SetTargetMapPoints(challengeData.GetChallengeRankingValue(MapRanking.Gold));
                gameMenu.SetDeckAndKeepButtonActive(false);

                gameMenu.InitNotificationPanel();
                gameMenu.AddNotificationsEntries(localPlayer.GetNotificationEntryData());
                gameMenu.InitializeMapRatingPanel(true);

                gameMenu.InitializeUndoButton(GameSettings.gameSettings.enableUndoInChallenges, UndoLastPlayerAction);
                MapMarkerPanelVertical.Instance.Initialize();
            }
            else if (GameData.loadedData.GetCurrentGameMode() == GameMode.Sandbox) {
                // Sandbox adds a stack for every sandbox building and every sandbox extra, each
                // created with the flag true. All merged buildings are also added to the player's
                // additional unlocks.
                gameMenu.Initialize();

                // setup unlocked buildings
                List<BuildingStack> buildingStacks = new();

                foreach (Building building in Configurations._configs.buildings.GetAllSandboxBuildings()) {
                    buildingStacks.Add(new BuildingStack(building.BuildingType, true));

                    localPlayer.AddToAllUnlockedBuildings(building.BuildingType);
                }

                foreach (MergedBuilding mb in Configurations._configs.mergedBuildings.GetAllMergedBuildings())
                    localPlayer.AddToAdditionalUnlockedMergedBuildings(mb.MergedBuildingType);

                // setup unlocked extras
                List<CardStack> extraStacks = new();

                foreach (ExtraCard extraCard in Configurations._configs.extraCards.GetAllSandboxExtras()) {
                    extraStacks.Add(new CardStack(extraCard.CardType, true));
                }

                localPlayer.SetCurrentSelectableBuildings(buildingStacks);
                localPlayer.SetCurrentSelectableExtraCards(extraStacks);

                gameMenu.SetCurrentSelectableBuildings(localPlayer.GetCurrentSelectableBuildings());
                gameMenu.SetCurrentSelectableExtraCards(localPlayer.GetCurrentSelectableExtraCards());

                // Sandbox starts the points panel at zero with no callbacks and passes true as the
                // last argument. The target is then set to zero.
                gameMenu.InitializePointsPanel(0, null, null, true);
                gameMenu.SetTargetMapPoints(0);
                gameMenu.SetDeckAndKeepButtonActive(false);

                gameMenu.InitNotificationPanel();
                gameMenu.AddNotificationsEntries(localPlayer.GetNotificationEntryData());
                gameMenu.InitializeMapRatingPanel(true);

                // Sandbox reads the enableUndoInChallenges setting to decide whether undo is
                // enabled.
                gameMenu.InitializeUndoButton(GameSettings.gameSettings.enableUndoInChallenges, UndoLastPlayerAction);

                MapMarkerPanelVertical.Instance.Initialize();
            }

            // The finish button can only be interactable in Free mode. It is disabled on a
            // scenario map while the game is still running; otherwise it is enabled unless the
            // session is over. currentMapInfo is non-null here because Free is not Challenge.
            if (GameData.loadedData.GetCurrentGameMode() == GameMode.Free) {
                if (currentMapInfo.IsScenarioTerra && localPlayer.GetGameOverState() == GameOverState.running) {
                    gameMenu.SetFinishGameInteractable(false);
                }
                else {
                    gameMenu.SetFinishGameInteractable(!CurrentSettings.isOver);
                }
            }
            else {
                gameMenu.SetFinishGameInteractable(false);
            }

            // Shows the cheat hint whenever GameManager reports that the player is cheating.
            if (GameManager.PlayerIsCheating()) {
                currentGame.gameMenu.ActivateCheatHint(true);
            }
        }

        /// <summary>
        /// Runs after InitializeUiElements so the menu exists when deck selection is checked.
        /// Challenge and Sandbox skip this check.
        /// </summary>
        void InitializeUIDependentData() {
            if (GameData.loadedData.GetCurrentGameMode() == GameMode.Free || GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerVS
                || GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop) {

                // check and allow deck selection at game start
                CheckAllowNewDeckSelection(localPlayer.GetCurrentPoints());
            }
        }

        /// <summary>
        /// Updates the loading screen and subscribes to the completion event before starting
        /// generation. The callback is therefore registered whichever way the grid reports
        /// completion.
        /// </summary>
        public void InitializeMap() {
            LoadingScreen.UpdateProgress(LoadingScreen.ProgressDescriptionType.GenerateMap);

            hexGrid.onMapCreationCompleted += OnMapCreationCompleted;
            hexGrid.InitializeMap();
        }

        /// <summary>
        /// Keeps only the three buildable counts from the grid and discards the edge and artefact
        /// counts. It then refreshes the seed text, places saved objects, sets up seasonal moving
        /// objects, tells the player the game started and runs the completion listeners. The game
        /// is unpaused only after the loading screen is removed, so play begins once everything is
        /// in place.
        /// </summary>
        void OnMapCreationCompleted() {
            hexGrid.GetCellCount(out buildableCells, out buildableLandCells, out buildableWaterCells, out int beachEdges, out int shallowEdges,
                out int deepEdges, out int riverEdges, out int landEdges, out int artefactsCount);

            EscMenuPanel.Instance.UpdateSeedText();

            InitializeBuiltObjects();

            if (SeasonalEventManager.Instance != null) {
                SeasonalEventManager.Instance.InitializeMovingObject(hexGrid);
            }

            localPlayer.OnGameStarted();
            // Same one-shot pattern as in LateStartLocalGame: the unlock step runs after the other
            // listeners and is removed immediately afterwards.
            onGameInitializationComplete += InitializeMergedBuildingUnlocks;
            onGameInitializationComplete?.Invoke();
            onGameInitializationComplete -= InitializeMergedBuildingUnlocks;

            LoadingScreen.DestroyScreen();

            GameManager.SetPaused(false);
            OverlayPanel.Instance.StartFadeOut();
        }

        /// <summary>
        /// Restores saved state in a fixed order: buildings, merged buildings, extras, map markers,
        /// periodic-challenge spawn objects, then the reach preview. The out results of the
        /// placement calls are discarded.
        /// </summary>
        void InitializeBuiltObjects() {
            Debug.Log($"GAME: InitializeBuildings");

            foreach (BuiltBuilding builtBuilding in GameData.loadedData.GetBuiltBuildings()) {
                PlaceBuilding(builtBuilding, out List<HexCellData> _);
            }

            foreach (BuiltMergedBuilding builtMergedBuilding in GameData.loadedData.GetBuiltMergedBuildings()) {
                PlaceMergedBuilding(builtMergedBuilding, out List<BuiltBuilding> _, out List<HexCellData> _, false);
            }

            // Iterates over a copy of the list, so changes to the stored list during placement
            // cannot break the enumeration. The marker loop below does the same.
            foreach (BuiltExtra builtExtra in new List<BuiltExtra>(GameData.loadedData.GetBuiltExtras())) {
                PlaceExtra(builtExtra);
            }

            foreach (PlacedMapMarker placedMarker in new List<PlacedMapMarker>(GameData.loadedData.GetPlacedMarkers())) {
                // Every saved marker is placed, except in VS mode, where only markers whose
                // playerId matches the local player are restored.
                if (GameData.loadedData.GetCurrentGameMode() != GameMode.MultiplayerVS) {
                    PlaceMarker(placedMarker);
                }
                else if (placedMarker.playerId == localPlayer.GetPlayerId()) {
                    PlaceMarker(placedMarker);
                }
            }

            // Spawn objects are instantiated only for a periodic challenge whose array is
            // non-null. An empty array instantiates nothing.
            if (GameData.loadedData.GetCurrentGameMode() == GameMode.Challenge && GameData.loadedData.IsPeriodicChallenge && GameData.loadedData.PeriodicChallenge.spawnObjects != null) {
                for (int i = 0; i < GameData.loadedData.PeriodicChallenge.spawnObjects.Length; i++) {
                    Instantiate(GameData.loadedData.PeriodicChallenge.spawnObjects[i]);
                }
            }

            Instantiate(previewReachPrefab);
        }

        void InitializeMergedBuildingUnlocks() {
            StartCoroutine(InitializeMergedBuildingUnlocksCoroutine());
        }

        /// <summary>
        /// Waits one frame, clears the unlocks granted by merged buildings and rebuilds them. For
        /// each merged building with rewards, an incomplete unlock objective defers the grant to
        /// that objective's completion. In Challenge mode the grant happens only when the formation
        /// is fully unlocked; in other modes it happens right away.
        /// </summary>
        IEnumerator InitializeMergedBuildingUnlocksCoroutine() {
            yield return null;

            localPlayer.ClearUnlockedBuildingsByMB();

            bool revalidationNecessary = false;
            List<MergedBuilding> mergedBuildings = Configs.Configurations._configs.mergedBuildings.GetAllMergedBuildings();

            for (int i = 0; i < mergedBuildings.Count; i++) {
                if (mergedBuildings[i].BuildingReward.Count > 0) {
                    BaseObjective objective = GlobalObjectiveManager.GetObjective(mergedBuildings[i].GlossaryUnlockID, ObjectiveType.Unlock);

                    // The for-loop variable i is shared by all iterations. The lambda below runs
                    // after the loop has finished, so it must capture this per-iteration copy
                    // instead of indexing with i.
                    MergedBuilding mergedBuilding = mergedBuildings[i];
                    if (objective != null && !objective.IsCompleted) {
                        objective.onComplete += () => {
                            for (int ii = 0; ii < mergedBuilding.BuildingReward.Count; ii++) {
                                localPlayer.AddToUnlockedBuildingsByMB(mergedBuilding.BuildingReward[ii].buildingType);
                                localPlayer.AddToAllUnlockedBuildings(mergedBuilding.BuildingReward[ii].buildingType);
                            }
                        }; // add callback to unlock the reward again
                    }
                    else if (GameData.loadedData.GetCurrentGameMode() == GameMode.Challenge) {
                        // Challenge mode grants rewards only when every non-None building in the
                        // formation is unlocked.
                        bool fullyUnlocked = true;

                        foreach (var building in mergedBuilding.GetBuildingsInFormation()) {
                            if (building != BuildingType.None) {
                                // Example: formation [A, None, B] with A unlocked and B locked
                                // gives true & true & false = false. None slots are ignored, and a
                                // formation made only of None stays true.
                                fullyUnlocked &= building.IsUnlocked();
                            }
                        }

                        if (fullyUnlocked) {
                            // Marks that the rewards just granted may have unlocked buildings used
                            // in another formation, which triggers the second pass below.
                            revalidationNecessary = true;

                            for (int ii = 0; ii < mergedBuilding.BuildingReward.Count; ii++) {
                                localPlayer.AddToUnlockedBuildingsByMB(mergedBuilding.BuildingReward[ii].buildingType);
                                localPlayer.AddToAllUnlockedBuildings(mergedBuilding.BuildingReward[ii].buildingType);
                            }
                        }
                    }
                    else {
                        for (int ii = 0; ii < mergedBuilding.BuildingReward.Count; ii++) {
                            localPlayer.AddToUnlockedBuildingsByMB(mergedBuilding.BuildingReward[ii].buildingType);
                            localPlayer.AddToAllUnlockedBuildings(mergedBuilding.BuildingReward[ii].buildingType);
                        }
                    }
                }
            }

            // The second pass re-checks every merged building with rewards using the formation
            // test alone, without looking at objectives. It grants the rewards of any formation
            // that is now fully unlocked. The pass runs only once.
            if (revalidationNecessary) {
                for (int i = 0; i < mergedBuildings.Count; i++) {
                    if (mergedBuildings[i].BuildingReward.Count > 0) {
                        bool fullyUnlocked = true;

                        foreach (var building in mergedBuildings[i].GetBuildingsInFormation()) {
                            if (building != BuildingType.None) {
                                fullyUnlocked &= building.IsUnlocked();
                            }
                        }

                        if (fullyUnlocked) {
                            for (int ii = 0; ii < mergedBuildings[i].BuildingReward.Count; ii++) {
                                localPlayer.AddToUnlockedBuildingsByMB(mergedBuildings[i].BuildingReward[ii].buildingType);
                                localPlayer.AddToAllUnlockedBuildings(mergedBuildings[i].BuildingReward[ii].buildingType);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Optionally checks for game over first. In Coop it then brings the player up to the
        /// shared level and refreshes deck selections. If the player is still running or has won,
        /// it prepares the UI for the turn; any other state ends the turn immediately, so that
        /// player does not hold the turn.
        /// </summary>
        public void StartLocalPlayerNextTurn(int turnsOverall, int lastOverallTurn, bool isLastTurn = false, bool checkGameOverState = false) {
            if (localPlayer != null) {
                if (checkGameOverState) {
                    CheckAndHandleGameOverState(true);
                }

                // force the own player to catch up to the highest player's level (IF coop, necesssary for reconnected players)
                if (GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop) {
                    // Example: own level 3 with an overall highest of 5 gives 5; own level 6 with
                    // an overall highest of 5 stays 6. The level is never lowered.
                    int currentMaxLevel = Mathf.Max(localPlayer.playerGameData.overallHighestPlayerLevel, localPlayer.GetCurrentLevel());

                    localPlayer.SetCurrentLevel(currentMaxLevel);

                    // refresh left selections (necessary for the reconnected player)
                    int leftSelections = localPlayer.GetNumberOfLeftDeckSelections(localPlayer.GetCurrentPoints());
                    gameMenu.SetLeftDeckSelections(leftSelections);

                    CheckAllowNewDeckSelection(localPlayer.GetCurrentPoints());

                    // stop game only after level e.g. 50 points was saved successfully for all player after their turn (prevent status: lost for all, even other player had 50 points already)
                    CheckGameOverAndCoopState();
                }

                Debug.LogFormat("GAME: StartLocalPlayerNextTurn: {0} - displayName = {1}, playerId = {2}", localPlayer.GetCurrentLevel(), localPlayer.playerData.displayName, localPlayer.playerData.playerId);

                if (localPlayer.GetGameOverState() == GameOverState.running || localPlayer.GetGameOverState() == GameOverState.SPWon
                    || localPlayer.GetGameOverState() == GameOverState.MPWon) {

                    if (GameData.loadedData.IsCurrentGameModeMultiplayer()) {
                        UpdateEndCurrentTurnButton();
                    }

                    // The pending building selection is announced again, so listeners can
                    // re-enable the preview for the new turn.
                    if (currentBuildingData != null) {
                        onGetsTurnActive?.Invoke(currentBuildingData.Value.building, currentBuildingData.Value.legendaryBuildingType);
                    }

                    // Hides the other players' turn overlay and forwards isLastTurn to the panel.
                    IngameMultiplayerPanel.Instance.ShowOthersPlayersTurnOverlay(false, isLastTurn);
                }
                else {
                    // Any other game-over state ends the turn right away, passing it on.
                    localPlayer.EndCurrentTurn();
                }
            }
        }

        /// <summary>
        /// Click handler for the end-turn button; it ends the turn through currentGame's local
        /// player.
        /// </summary>
        public void OnEndTurnButtonClicked() {
            Debug.LogFormat("GAME: OnEndTurnButtonClicked");

            currentGame.localPlayer.EndCurrentTurn();
        }

        /// <summary>
        /// Only updates the UI: in multiplayer it hides the next-turn button and shows the overlay
        /// for the other players' turn. A null localPlayer changes only what is logged.
        /// </summary>
        public void EndLocalPlayerTurn() {
            if (localPlayer != null) {
                Debug.LogFormat("GAME: EndLocalPlayerNextTurn - displayName = {0}, playerId = {1}", localPlayer.GetPlayerDisplayName(), localPlayer.GetPlayerId());
            }
            else {
                Debug.LogFormat("GAME: EndLocalPlayerNextTurn");
            }

            if (GameData.loadedData.IsCurrentGameModeMultiplayer() && IngameMultiplayerPanel.Instance != null) {
                IngameMultiplayerPanel.Instance.SetNextTurnButtonActive(false);
                IngameMultiplayerPanel.Instance.ShowOthersPlayersTurnOverlay(true);
            }
        }

        public void TryAutoEndCurrentTurn() {
            // All of these conditions must hold: a local player exists, the mode is multiplayer,
            // the auto-end setting is on, and the deck button progress is not updating.
            if (localPlayer != null && GameData.loadedData.IsCurrentGameModeMultiplayer() && GameSettings.gameSettings.autoEndTurnsInMultiplayer && gameMenu.IsDeckButtonProgressUpdating() == false) {
                // Ends the turn automatically only when the turn could end, it is the player's
                // turn and both the building and extra-card hands are empty. The player must also
                // be running or have won in multiplayer; SPWon is not accepted here.
                if (CouldEndCurrentTurn() && localPlayer.HasTurn && localPlayer.GetCurrentSelectableBuildings().Count == 0 && localPlayer.GetCurrentSelectableExtraCards().Count == 0) {
                    if (localPlayer.GetGameOverState() == GameOverState.running || localPlayer.GetGameOverState() == GameOverState.MPWon) {
                        Debug.LogFormat("GAME - multiplayer auto end current turn");

                        localPlayer.EndCurrentTurn();
                    }
                }
            }
        }

        /// <summary>
        /// The button is shown whenever the turn could end, but it is clickable only during the
        /// player's own turn. Example: couldend true with HasTurn false gives a visible but
        /// non-interactable button.
        /// </summary>
        void UpdateEndCurrentTurnButton() {
            if (GameData.loadedData.IsCurrentGameModeMultiplayer()) {
                bool couldend = CouldEndCurrentTurn();
                bool interactable = couldend && localPlayer.HasTurn;

                IngameMultiplayerPanel.Instance.SetNextTurnButtonActive(couldend);
                IngameMultiplayerPanel.Instance.SetNextTurnButtonInteractable(interactable);
            }
        }
    }
}
