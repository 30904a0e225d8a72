/*
 * Runs the main menu: it wires each panel to callbacks that store single-player or multiplayer
 * choices in fields, and it starts a game by building GameData.loadedData and loading the game
 * scene. When hosting multiplayer, each settings change is sent by RPC to connected non-host
 * players. Starting then sends the GameData to every client, collects the ids of players that
 * confirm, and changes scene once that count reaches the connected player count. Map previews are
 * rebuilt one frame after a change, with at most one preview generation running at a time.
 * Initialize must run before any panel callback, because it finds the hex grid and subscribes to
 * network and lobby events; OnDestroy removes those subscriptions.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Mirror;
using System;
using TerraScape;
using TerraScape.Configs;
using TerraScape.Utilities;
using TerraScape.Networking;
using TerraScape.Map;
using TerraScape.Audio;
using TerraScape.Settings;
using TerraScape.Gameplay;
using TerraScape.Save;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using Terrascape.Steamworks;
using Steamworks;
using TMPro;
using UnityEngine.Serialization;
using NetworkManager = TerraScape.Networking.NetworkManager;

namespace TerraScape.UI
{
    public class MainMenu : MonoBehaviour
    {
        #region Locas

        /// <summary>
        /// Keys handed to DialogPanel for the quit confirmation that SelectQuit shows.
        /// </summary>
        [Header("Locas")]
        [SerializeField] string quitHeadingLoca = "ui_quit_game_heading";
        [SerializeField] string quitTextLoca = "ui_quit_game_text";
        [SerializeField] string yesLoca = "ui_yes";
        [SerializeField] string noLoca = "ui_no";

        /// <summary>
        /// The heading is shared by the three join-issue dialogs; each lobby issue handler pairs it
        /// with one of the three texts below.
        /// </summary>
        [SerializeField] string joinIssueHeadingLoca = "ui_multiplayer_cannot_join_header";
        [SerializeField] string versionIssueTextLoca = "ui_multiplayer_cannot_join_version_description";
        [SerializeField] string fullIssueTextLoca = "ui_multiplayer_cannot_join_full_description";
        [SerializeField] string runningIssueTextLoca = "ui_multiplayer_cannot_join_running_description";

        #endregion


        #region SerializeFields

        /// <summary>
        /// FormerlySerializedAs makes Unity read values stored under the listed name into these
        /// fields, so scene data saved with that name still binds here.
        /// </summary>
        [Header("Panels")]
        [SerializeField]
        [FormerlySerializedAs("settings")] private SettingsPanel settingsPanel;
        [SerializeField]
        [FormerlySerializedAs("newGamePanel")] private NewGamePanel freeGamePanel;
        /// <summary>
        /// Same panel type as the free game panel, but Initialize gives it no sandbox callback, so
        /// only the free game panel can change sandboxMode.
        /// </summary>
        [SerializeField] private NewGamePanel scenariosPanel;
        [SerializeField] private ChallengePathPanel challengePathPanel;
        [SerializeField] private TabPanel multiplayerPanel;
        [SerializeField] private MultiplayerHostPanel multiplayerHostPanel;
        [SerializeField] private MultiplayerJoinPanel multiplayerJoinPanel;

        [SerializeField] private DisclaimerPanel disclaimerPanel;
        [SerializeField] private DisclaimerPanel versionPanel;

        #endregion


        #region Fields

        /// <summary>
        /// Single-player choices filled by panel callbacks and read by SelectStartNew and
        /// SelectStartChallenge; customSeed stays null while the seed field is empty.
        /// </summary>
        private bool sandboxMode = false;
        private string customSeed = null;
        private TerraScape.Configs.Map mapConfig;
        private Challenge currentChallenge = null;

        /// <summary>
        /// Host-side multiplayer settings. Every setter sends them to clients through
        /// UpdateMultiplayerGameData, and SelectStartNewMultiplayer builds the match from them.
        /// </summary>
        private string customMultiplayerSeed = null;
        private float customGameSpeed = 1.0f;
        private int customMultiplayerMapGoal = 0;
        private MultiplayerTargetScoreType targetScoreType;
        private MultiplayerGameSpeedType gameSpeedType;
        private GameMode mpGameMode = GameMode.MultiplayerVS;
        private bool mpLegendariesEnabled = true;
        private TerraScape.Configs.Map multiplayerMapConfig;

        /// <summary>
        /// When set, the host starts from this saved game instead of the settings above, and
        /// joining clients get its player list.
        /// </summary>
        private GameData mpLoadedGameData = null;
        /// <summary>
        /// Ids of players that confirmed receiving the start data, the host included; duplicates
        /// are skipped, so Count is the number of distinct confirmed players.
        /// </summary>
        private List<string> loadedDataSynchedPlayerIds = new List<string>();

        private HexGrid hexGrid;
        UnityEngine.InputSystem.PlayerInput playerInput;
        InputActions inputActions;

        /// <summary>
        /// Handle of the running preview generation; ShowMapPreview stops it before starting
        /// another, and the completion callback clears it.
        /// </summary>
        private Coroutine mapPreviewCoroutine;

        #endregion


        #region Methods

        /// <summary>
        /// A loading screen is created only if none exists yet, and not until GameManager reports
        /// that initialization is complete.
        /// </summary>
        private void Awake()
        {
            if (!LoadingScreen.Exists)
            {
                GameManager.onInitializationComplete += CreateLoadingScreen;
            }
        }

        void Start()
        {
            // The menu opens fully covered by the overlay; Initialize later fades it out.
            InitializeOverlayPanel();

            Debug.LogFormat("CURRENT VERSION: {0}  |  " +
                "TIME UTC {1}", Application.version.ToString(), DateTime.Now.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss"));
        }

        private void InitializeOverlayPanel()
        {
            OverlayPanel.Instance.SetToOpaque();
        }

        private void CreateLoadingScreen(GameManager gameManager)
        {
            LoadingScreen.Create(SceneLoader.Scene.MainMenu_Loading, "MainMenu");
            // Removing the handler inside itself keeps a later initialization event from creating
            // a second loading screen.
            GameManager.onInitializationComplete -= CreateLoadingScreen;
        }

        /// <summary>
        /// Needs a scene object named "Hex Grid": Find returns null without one, and the
        /// GetComponent call then throws before anything below is subscribed.
        /// </summary>
        public void Initialize()
        {
            hexGrid = GameObject.Find("Hex Grid").GetComponent<HexGrid>();

            LoadingScreen.DestroyScreen();
            OverlayPanel.Instance.StartFadeOut();
            NetworkManager._networkManager.Stop();
            NetworkManager._networkManager.onPlayerStarted += OnPlayerStarted;
            NetworkManager._networkManager.onGameDataUpdated += OnGameDataUpdated;
            NetworkManager._networkManager.onLoadedGameDataSet += OnLocalGameDataSet;
            NetworkManager._networkManager.onClientLoadedGameDataSet += OnClientLoadedGameDataSet;

            // Lobby events are subscribed only when Steam is initialized. OnDestroy removes them
            // regardless, which is a no-op for handlers that were never added. The launch
            // parameters are checked after subscribing, so any lobby events that check raises
            // reach the handlers above.
            if (SteamManager.Initialized && SteamManager.IsSteamProject)
            {
                SteamLobby.onJoinLobbyFromOutside += OnJoinedLobbyFromOutside;
                SteamLobby.onGameVersionIssue += OnGameVersionIssue;
                SteamLobby.onGameFullIssue += OnGameFullIssue;
                SteamLobby.onGameRunningIssue += OnGameRunningIssue;

                SteamLobby.CheckSteamLauchParams();
            }

            settingsPanel.Intitialize();
            // Each panel gets the methods it calls back into: the Save callbacks only record
            // choices, and the Select callbacks read them to start a game. The scenarios panel
            // passes null for the sandbox toggle.
            freeGamePanel.Initialize(SelectStartNew, SaveCustomSeed, SaveSandboxModeToggle, SaveMapPreset);
            scenariosPanel.Initialize(SelectStartNew, SaveCustomSeed, null, SaveMapPreset);
            challengePathPanel.Initialize(SelectStartChallenge, SaveChallenge);
            multiplayerHostPanel.Initialize(SelectStartNewMultiplayer, SaveCustomMultiplayerSeed, SaveCustomMultiplayerMapGoal, SaveCustomMultiplayerTargetScoreTypeAndMapGoal, SaveCustomGameSpeed, SaveMultiplayerMapPreset, SaveMultiplayerGameMode, SaveMultiplayerLegendariesEnabled, SaveMultiplayerLoadedGame);
            // The join panel only asks for previews; its settings come from the host through
            // OnGameDataUpdated.
            multiplayerJoinPanel.Initialize(UpdateMapPreview);
            disclaimerPanel.Initialize();
            versionPanel.Initialize();
            // Stored settings are applied at start-up, routing audio through the settings panel's
            // mixer.
            CurrentSettings.ApplyAllCurrentSettings(settingsPanel.audioMixer);
            InitializeInputActions();
        }

        private void OnDestroy()
        {
            // Each handler added in Initialize is removed here, so a destroyed menu no longer
            // receives network or lobby callbacks.
            NetworkManager._networkManager.onPlayerStarted -= OnPlayerStarted;
            NetworkManager._networkManager.onGameDataUpdated -= OnGameDataUpdated;
            NetworkManager._networkManager.onLoadedGameDataSet -= OnLocalGameDataSet;
            NetworkManager._networkManager.onClientLoadedGameDataSet -= OnClientLoadedGameDataSet;

            SteamLobby.onJoinLobbyFromOutside -= OnJoinedLobbyFromOutside;
            SteamLobby.onGameVersionIssue -= OnGameVersionIssue;
            SteamLobby.onGameFullIssue -= OnGameFullIssue;
            SteamLobby.onGameRunningIssue -= OnGameRunningIssue;

            // The handle is cleared as well as the coroutines stopped, so no stale preview handle
            // survives destruction.
            mapPreviewCoroutine = null;
            StopAllCoroutines();
        }

        private void InitializeInputActions()
        {
            // A fresh InputActions instance is created and its UI map enabled so Cancel reaches
            // Input_Cancel.
            playerInput = GetComponent<UnityEngine.InputSystem.PlayerInput>();
            inputActions = new InputActions();
            inputActions.UI.Enable();
            inputActions.UI.Cancel.performed += Input_Cancel;
        }

        void Input_Cancel(InputAction.CallbackContext context)
        {
        }

        public void SaveSandboxModeToggle(bool toggled)
        {
            this.sandboxMode = toggled;
        }

        /// <summary>
        /// Reading the seed is deferred to a coroutine that waits one frame before comparing the
        /// field text.
        /// </summary>
        public void SaveCustomSeed(InputFieldExtended customSeedInput, Image mapPreviewImage)
        {
            StartCoroutine(SaveCustomSeedCoroutine(customSeedInput, mapPreviewImage));
        }

        public void SaveMapPreset(TerraScape.Configs.Map mapConfig)
        {
            this.mapConfig = mapConfig;
        }

        /// <summary>
        /// Builds a single-player GameData from mapConfig, the sandbox flag and customSeed, then
        /// loads the game scene. mapConfig must have been set through SaveMapPreset first, because
        /// the action reads it directly. With an overlay, the work is handed to its StartFadeIn;
        /// otherwise it runs at once.
        /// </summary>
        public void SelectStartNew()
        {
            Action action = () =>
            {
                GameManager.TryShowLoadingScreen();
                // The sandbox toggle only picks between Sandbox and Free; every other field comes
                // from the preset.
                GameMode gameMode = sandboxMode ? GameMode.Sandbox : GameMode.Free;
                GameData.loadedData = new GameData(mapConfig.MapSize, mapConfig.MapShape, mapConfig.LandscapeType, mapConfig.ElevationOffset, new Vector2(mapConfig.NormalizedCurveOffsetX, mapConfig.NormalizedCurveOffsetY), gameMode, customSeed);
                SceneLoader.LoadAddressableSceneStatic(SceneLoader.Scene.Game);
            };

            if (OverlayPanel.Instance != null)
            {
                OverlayPanel.Instance.StartFadeIn(action);
            }
            else
            {
                action?.Invoke();
            }
        }

        public void SaveChallenge(Challenge challenge)
        {
            currentChallenge = challenge;
        }

        /// <summary>
        /// Does nothing until SaveChallenge has stored a challenge; then it follows the same
        /// overlay path as SelectStartNew, but builds GameData from the challenge alone.
        /// </summary>
        public void SelectStartChallenge()
        {
            if (currentChallenge != null)
            {
                Action action = () =>
                {
                    GameManager.TryShowLoadingScreen();
                    GameData.loadedData = new GameData(currentChallenge);
                    SceneLoader.LoadAddressableSceneStatic(SceneLoader.Scene.Game);
                };

                if (OverlayPanel.Instance != null)
                {
                    OverlayPanel.Instance.StartFadeIn(action);
                }
                else
                {
                    action?.Invoke();
                }
            }
        }

        /// <summary>
        /// Unlike SelectStartChallenge, this loads immediately, with no loading screen and no
        /// overlay fade.
        /// </summary>
        public void StartChallenge(Challenge challenge)
        {
            GameData.loadedData = new GameData(challenge);
            SceneLoader.LoadAddressableSceneStatic(SceneLoader.Scene.Game);
        }

        public void SaveCustomMultiplayerSeed(InputFieldExtended customSeedInput, Image mapPreviewImage)
        {
            StartCoroutine(SaveCustomMultiplayerSeedCoroutine(customSeedInput, mapPreviewImage));
        }

        /// <summary>
        /// Each multiplayer setter stores its value and then calls UpdateMultiplayerGameData, so
        /// clients already in the lobby see the change at once; when not hosting, it is only
        /// stored.
        /// </summary>
        public void SaveCustomMultiplayerMapGoal(int customTargetScore)
        {
            customMultiplayerMapGoal = customTargetScore;
            UpdateMultiplayerGameData();
        }

        /// <summary>
        /// Score type and map goal are saved together, so clients never get a new type paired with
        /// the old goal.
        /// </summary>
        public void SaveCustomMultiplayerTargetScoreTypeAndMapGoal(int customTargetScore, MultiplayerTargetScoreType targetScoreType)
        {
            customMultiplayerMapGoal = customTargetScore;
            this.targetScoreType = targetScoreType;
            UpdateMultiplayerGameData();
        }

        public void SaveCustomGameSpeed(float customGameSpeed, MultiplayerGameSpeedType gameSpeedType)
        {
            this.customGameSpeed = customGameSpeed;
            this.gameSpeedType = gameSpeedType;
            UpdateMultiplayerGameData();
        }

        public void SaveMultiplayerGameMode(GameMode mpGameMode)
        {
            this.mpGameMode = mpGameMode;
            UpdateMultiplayerGameData();
        }

        public void SaveMultiplayerLegendariesEnabled(bool enabled)
        {
            this.mpLegendariesEnabled = enabled;
            UpdateMultiplayerGameData();
        }

        /// <summary>
        /// Not pushed to clients here; the saved game reaches them when another player starts,
        /// through OnPlayerStarted, and at start through SetLoadedGameDataForAllPlayers.
        /// </summary>
        public void SaveMultiplayerLoadedGame(GameData gameData)
        {
            this.mpLoadedGameData = gameData;
        }

        public void SaveMultiplayerMapPreset(TerraScape.Configs.Map mapConfig, Image mapPreviewImage)
        {
            StartCoroutine(SaveMultiplayerMapPresetCoroutine(mapConfig, mapPreviewImage));
        }


        #region Multiplayer

        /// <summary>
        /// Opens the multiplayer tab, and only in its completion callback shows the join content
        /// and joins the lobby, so joining runs against an active panel.
        /// </summary>
        private void OnJoinedLobbyFromOutside(CSteamID lobbyId)
        {
            multiplayerPanel.ActivateContent(true, () =>
            {
                multiplayerJoinPanel.SetContentActive(true);
                multiplayerJoinPanel.JoinServerSteam(lobbyId);
            });
        }

        /// <summary>
        /// The three issue handlers differ only in the text key; each shows a single-button dialog.
        /// </summary>
        private void OnGameVersionIssue()
        {
            DialogPanel.Instance.ShowDialog(DialogType.Ok, joinIssueHeadingLoca, versionIssueTextLoca);
        }

        private void OnGameFullIssue()
        {
            DialogPanel.Instance.ShowDialog(DialogType.Ok, joinIssueHeadingLoca, fullIssueTextLoca);
        }

        private void OnGameRunningIssue()
        {
            DialogPanel.Instance.ShowDialog(DialogType.Ok, joinIssueHeadingLoca, runningIssueTextLoca);
        }

        public TabPanel GetMultiplayerPanel()
        {
            return multiplayerPanel;
        }

        [Server]
        public void SelectStartNewMultiplayer()
        {
            if (SteamManager.Initialized && SteamManager.IsSteamProject)
            {
                SteamLobby.OnStartGame();
            }

            if (mpLoadedGameData != null)
            {
                GameData.loadedData = mpLoadedGameData;
                SetLoadedGameDataForAllPlayers(mpLoadedGameData, true);
            }
            else
            {
                // The map goal counts only in MultiplayerVS; any other mode gets 0 whatever the
                // host entered.
                int mapGoal = mpGameMode == GameMode.MultiplayerVS ? customMultiplayerMapGoal : 0;
                GameData mpGameData = new GameData(multiplayerMapConfig.MapSize, multiplayerMapConfig.MapShape, multiplayerMapConfig.LandscapeType, multiplayerMapConfig.ElevationOffset, new Vector2(multiplayerMapConfig.NormalizedCurveOffsetX, multiplayerMapConfig.NormalizedCurveOffsetY), NetworkManager._networkManager.connectedPlayersCount, mpGameMode, mapGoal, customGameSpeed, mpLegendariesEnabled, customMultiplayerSeed);
                GameData.loadedData = mpGameData;
                SetLoadedGameDataForAllPlayers(mpGameData, false);
            }

            OnClientLoadedGameDataSet(NetworkManager._networkManager.hostPlayer);
        }

        [Server]
        public void OnLoadedDataIsSynced()
        {
            if (loadedDataSynchedPlayerIds.Count >= NetworkManager._networkManager.connectedPlayersCount)
            {
                Action action = () =>
                {
                    GameManager.TryShowLoadingScreen();
                    // ServerChangeScene moves every connected client along with the host, unlike
                    // the local scene loads used for single-player.
                    NetworkManager._networkManager.ServerChangeScene(SceneLoader.GetSceneName(SceneLoader.Scene.Game));
                };

                if (OverlayPanel.Instance != null)
                {
                    OverlayPanel.Instance.StartFadeIn(action);
                }
                else
                {
                    action?.Invoke();
                }
            }
        }

        private void UpdateMultiplayerGameData()
        {
            // Only the active host sends settings; on a client this does nothing.
            if (NetworkClient.activeHost)
            {
                UpdateGameDataForAllPlayers(multiplayerMapConfig.MapSize, multiplayerMapConfig.MapShape, multiplayerMapConfig.LandscapeType, customMultiplayerSeed, customMultiplayerMapGoal, mpGameMode, targetScoreType, gameSpeedType, mpLegendariesEnabled);
            }
        }

        /// <summary>
        /// Runs when a player object starts. Only the host acts, and only for remote players: it
        /// sends that one player the current settings plus the players of the selected save, or an
        /// empty list when no save is chosen.
        /// </summary>
        private void OnPlayerStarted(NetworkPlayer player)
        {
            if (NetworkClient.activeHost && !player.isLocalPlayer)
            {
                List<BasicPlayerData> basicPlayerDatas = new List<BasicPlayerData>();
                if (mpLoadedGameData != null)
                {
                    for (int i = 0; i < mpLoadedGameData.players.Count; i++)
                    {
                        basicPlayerDatas.Add(new BasicPlayerData()
                        {
                            id = mpLoadedGameData.players[i].playerId,
                            name = mpLoadedGameData.players[i].steamName
                        });
                    }
                }

                UpdateGameDataForPlayer(player.playerData.playerId, multiplayerMapConfig.MapSize, multiplayerMapConfig.MapShape, multiplayerMapConfig.LandscapeType, customMultiplayerSeed, customMultiplayerMapGoal, mpGameMode, targetScoreType, gameSpeedType, mpLegendariesEnabled, basicPlayerDatas);
            }
        }

        [Server]
        public void UpdateGameDataForAllPlayers(MapSize mapSize, MapShape mapShape, LandscapeType landshape, string seed, int customMultiplayerMapGoal, GameMode mpGameMode, MultiplayerTargetScoreType targetScoreType, MultiplayerGameSpeedType gameSpeedType, bool legendariesEnabled)
        {
            foreach (NetworkPlayer player in NetworkManager._networkManager.connectedPlayers)
            {
                // Client (not host) player
                if (player != null && !player.GetPlayerIsHost())
                {
                    player.RpcUpdateGameData(mapSize, mapShape, landshape, seed, customMultiplayerMapGoal, mpGameMode, targetScoreType, gameSpeedType, legendariesEnabled, null);
                }
            }
        }

        [Server]
        public void UpdateGameDataForPlayer(string playerId, MapSize mapSize, MapShape mapShape, LandscapeType landshape, string seed, int customMultiplayerMapGoal, GameMode mpGameMode, MultiplayerTargetScoreType targetScoreType, MultiplayerGameSpeedType gameSpeedType, bool legendariesEnabled, List<BasicPlayerData> basicPlayerDatas)
        {
            foreach (NetworkPlayer player in NetworkManager._networkManager.connectedPlayers)
            {
                // Client (not host) player
                if (player != null && !string.IsNullOrEmpty(playerId) && playerId.Equals(player.GetPlayerId()) && !NetworkManager._networkManager.localPlayer.GetPlayerId().Equals(player.GetPlayerId()))
                {
                    Debug.LogFormat("MAIN MENU: UpdateGameDataForPlayer {0}:  {1} {2} {3} {4} {5} {6} {7} {8} {9}", player.GetPlayerId(), mapSize, mapShape, landshape, seed, customMultiplayerMapGoal, mpGameMode, targetScoreType, gameSpeedType, legendariesEnabled);
                    player.RpcUpdateGameData(mapSize, mapShape, landshape, seed, customMultiplayerMapGoal, mpGameMode, targetScoreType, gameSpeedType, legendariesEnabled, basicPlayerDatas);
                }
            }
        }

        /// <summary>
        /// Client side of the RPCs above: the received settings go straight to the join panel, and
        /// nothing is stored in this class's fields.
        /// </summary>
        public void OnGameDataUpdated(MapSize mapSize, MapShape mapShape, LandscapeType landshape, string seed, int customMultiplayerMapGoal, GameMode mpGameMode, MultiplayerTargetScoreType targetScoreType, MultiplayerGameSpeedType gameSpeedType, bool legendariesEnabled, List<BasicPlayerData> basicPlayerDatas)
        {
            multiplayerJoinPanel.UpdateGameData(mapSize, mapShape, landshape, seed, customMultiplayerMapGoal, targetScoreType, gameSpeedType, mpGameMode, legendariesEnabled, basicPlayerDatas);
        }

        [Server]
        public void SetLoadedGameDataForAllPlayers(GameData gameData, bool isLoadedData)
        {
            Debug.LogFormat("MAIN MENU: SetLoadedGameDataForAllPlayers: {0}", JsonUtility.ToJson(gameData));
            foreach (NetworkPlayer player in NetworkManager._networkManager.connectedPlayers)
            {
                // Client (not host) player
                if (player != null && !player.GetPlayerIsHost() && !NetworkManager._networkManager.localPlayer.GetPlayerId().Equals(player.GetPlayerId()))
                {
                    player.RpcSetLoadedGameData(gameData, isLoadedData);
                }
            }
        }

        public void OnLocalGameDataSet(GameData gameData)
        {
        }

        [Server]
        public void OnClientLoadedGameDataSet(NetworkPlayer player)
        {
            if (!loadedDataSynchedPlayerIds.Contains(player.playerData.playerId))
            {
                loadedDataSynchedPlayerIds.Add(player.playerData.playerId);
            }

            OnLoadedDataIsSynced();
        }

        #endregion


        #region MapPreview

        /// <summary>
        /// Waits one frame, then compares the field with customSeed. An empty field resets the seed
        /// to null, and the preview is rebuilt only on a real change, so entering the same seed
        /// again or clearing an already empty field does nothing. mapConfig must be set, because
        /// the MapData is built from it.
        /// </summary>
        IEnumerator SaveCustomSeedCoroutine(InputFieldExtended customSeedInput, Image mapPreviewImage)
        {
            yield return null;

            bool isDifferent = false;
            if (customSeedInput.text.Length > 0)
            {
                if (!customSeedInput.text.Equals(customSeed))
                {
                    customSeed = customSeedInput.text;
                    isDifferent = true;
                }
            }
            else if (customSeed != null)
            {
                customSeed = null;
                isDifferent = true;
            }

            if (isDifferent)
            {
                MapData mapData = new MapData(customSeed, mapConfig.MapSize, mapConfig.MapShape, mapConfig.LandscapeType, mapConfig.ElevationOffset, new Vector2(mapConfig.NormalizedCurveOffsetX, mapConfig.NormalizedCurveOffsetY));
                ShowMapPreview(hexGrid, mapData, mapPreviewImage);
            }
        }

        /// <summary>
        /// Same comparison as the single-player version, but a change is also sent to clients
        /// before the preview is rebuilt.
        /// </summary>
        IEnumerator SaveCustomMultiplayerSeedCoroutine(InputFieldExtended customSeedInput, Image mapPreviewImage)
        {
            yield return null;

            bool isDifferent = false;
            if (customSeedInput.text.Length > 0)
            {
                if (!customSeedInput.text.Equals(customMultiplayerSeed))
                {
                    customMultiplayerSeed = customSeedInput.text;
                    isDifferent = true;
                }
            }
            else if (customMultiplayerSeed != null)
            {
                customMultiplayerSeed = null;
                isDifferent = true;
            }

            if (isDifferent)
            {
                UpdateMultiplayerGameData();
                MapData mapData = new MapData(customMultiplayerSeed, multiplayerMapConfig.MapSize, multiplayerMapConfig.MapShape, multiplayerMapConfig.LandscapeType, multiplayerMapConfig.ElevationOffset, new Vector2(multiplayerMapConfig.NormalizedCurveOffsetX, multiplayerMapConfig.NormalizedCurveOffsetY));
                ShowMapPreview(hexGrid, mapData, mapPreviewImage);
            }
        }

        /// <summary>
        /// Compares the new preset with the stored one by !=, so choosing the same preset again
        /// sends nothing and rebuilds no preview.
        /// </summary>
        IEnumerator SaveMultiplayerMapPresetCoroutine(TerraScape.Configs.Map mapConfig, Image mapPreviewImage)
        {
            yield return null;

            bool isDifferent = false;
            if (multiplayerMapConfig != mapConfig)
            {
                multiplayerMapConfig = mapConfig;
                isDifferent = true;
            }

            if (isDifferent)
            {
                UpdateMultiplayerGameData();
                MapData mapData = new MapData(customMultiplayerSeed, multiplayerMapConfig.MapSize, multiplayerMapConfig.MapShape, multiplayerMapConfig.LandscapeType, multiplayerMapConfig.ElevationOffset, new Vector2(multiplayerMapConfig.NormalizedCurveOffsetX, multiplayerMapConfig.NormalizedCurveOffsetY));
                ShowMapPreview(hexGrid, mapData, mapPreviewImage);
            }
        }

        /// <summary>
        /// Looks up the standard preset for the size, shape and landscape, so elevation and curve
        /// offsets in the preview come from that preset rather than from values the host received.
        /// </summary>
        IEnumerator UpdateMapPreviewCoroutine(MapSize mapSize, MapShape mapShape, LandscapeType landshape, string seed, Image mapPreviewImage)
        {
            //Find the standard preset
            TerraScape.Configs.Map mapData = Configurations._configs.mapInfos.GetMapPreset(mapSize, mapShape, landshape);

            yield return UpdateMapPreviewCoroutine(mapData, seed, mapPreviewImage);
        }

        /// <summary>
        /// Waits one frame before building MapData from the preset and seed, then hands it to
        /// ShowMapPreview.
        /// </summary>
        IEnumerator UpdateMapPreviewCoroutine(TerraScape.Configs.Map mapData, string seed, Image mapPreviewImage)
        {
            yield return null;
            MapData customMapData = new MapData(seed, mapData.MapSize, mapData.MapShape, mapData.LandscapeType, mapData.ElevationOffset, new Vector2(mapData.NormalizedCurveOffsetX, mapData.NormalizedCurveOffsetY));
            ShowMapPreview(hexGrid, customMapData, mapPreviewImage);
        }

        /// <summary>
        /// Called by the join panel when host settings arrive; the preview is built locally from
        /// those settings.
        /// </summary>
        private void UpdateMapPreview(MapSize mapSize, MapShape mapShape, LandscapeType landshape, string seed, Image mapPreviewImage)
        {
            StartCoroutine(UpdateMapPreviewCoroutine(mapSize, mapShape, landshape, seed, mapPreviewImage));
        }

        /// <summary>
        /// Skipped entirely when the grid or the target image is missing. Any earlier generation
        /// still running is stopped first, so a slower older preview cannot overwrite a newer one.
        /// A null sprite from the generator leaves the current image in place.
        /// </summary>
        private void ShowMapPreview(HexGrid hexGrid, MapData mapData, Image mapPreviewImage)
        {
            if (hexGrid != null && mapPreviewImage != null)
            {
                if (mapPreviewCoroutine != null)
                {
                    StopCoroutine(mapPreviewCoroutine);
                }

                mapPreviewCoroutine = StartCoroutine(hexGrid.GetHightmapMapDataSprite(mapData, (mapSprite) =>
                {
                    // The handle is cleared before the sprite is assigned, so the next
                    // ShowMapPreview call does not stop an already finished coroutine.
                    mapPreviewCoroutine = null;
                    if (mapSprite != null)
                    {
                        mapPreviewImage.sprite = mapSprite;
                    }
                }));
            }
        }

        #endregion

        public void SelectContinue()
        {
            // Opens the save list for single-player saves only.
            SaveLoadManager.Instance.ShowLoadContent(SaveGameType.Sigleplayer);
        }

        public void SelectApply()
        {
            // save all new settings
            settingsPanel.Apply();
        }

        public void SelectQuit()
        {
            // Application.Quit runs only on the positive option; every other answer just closes
            // the dialog.
            DialogPanel.Instance.ShowYesNoDialog(quitHeadingLoca, quitTextLoca, noLoca, yesLoca, (option, inputValue) =>
            {
                if (option == DialogOption.Positive)
                {
                    Application.Quit();
                }
            });
        }
        #endregion
    }
}
