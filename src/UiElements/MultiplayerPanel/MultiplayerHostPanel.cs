/*
 * Drives the multiplayer host screen. Initialize wires the caller's callbacks into the start pane,
 * the preset panel and the save/load manager, and later preset picks and loaded save games reach
 * the caller through those stored callbacks. Loading a multiplayer save does three things: it
 * locks the map and settings controls, shows the loaded-game content and adds placeholder lobby
 * entries for players still in the game. StartHostLAN and StartHostOnline both swap host content
 * for lobby content and restart the network manager. The LAN path uses the plain transport, and
 * the online path uses the Steamworks transport with a Steam lobby. SelectCancel leaves any lobby,
 * and Reset then undoes every control change and clears the loaded save.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Loca;
using TerraScape.Save;
using TerraScape.Networking;
using TerraScape.Settings;
using TerraScape.Utilities;
using Terrascape.Steamworks;
using DG.Tweening;
using TMPro;
using Debug = UnityEngine.Debug;

namespace TerraScape.UI
{
    using Map = TerraScape.Configs.Map;
    /// <summary>
    /// Initialize must run before the other public methods so that the lobby manager, start pane
    /// and preset list are set up. Callbacks that were never set are skipped through
    /// null-conditional invokes.
    /// </summary>
    public class MultiplayerHostPanel : TabPanel
    {
        [SerializeField] private string hostLanNameHeadingLoca = "ui_multiplayer_host_lan";
        [SerializeField] private string hostLanNameTextLoca = "ui_multiplayer_name";
        [SerializeField] private string dialogPositiveLoca = "ui_okay";
        [SerializeField] private string dialogNegativeLoca = "ui_cancel";
        [SerializeField] private string loadedGameLobbyNameLoca = "ui_multiplayer";
        [SerializeField] private MapPresetPanel.PresetDisplayMode presetDisplayMode = MapPresetPanel.PresetDisplayMode.Free;

        [Header("Steam Oflline")]
        [SerializeField] private List<GameObject> showWhenSteamOffline = new List<GameObject>();
        [SerializeField] private List<GameObject> hideWhenSteamOffline = new List<GameObject>();
        [SerializeField] private List<Button> disableWhenSteamOffline = new List<Button>();
        /// <summary>
        /// Hidden by OnLoadMPSaveGame while a save is loaded and shown again by Reset.
        /// </summary>
        [SerializeField] private List<GameObject> hideWhenLoadedGame = new List<GameObject>();

        [SerializeField] private MapPresetPanel presetPanel;
        /// <summary>
        /// The two StartHost methods hide hostContent and show lobbyContent, and Reset does the
        /// reverse. loadedGameContent is shown only for a loaded save.
        /// </summary>
        [SerializeField] private List<RectTransform> hostContent;
        [SerializeField] private List<RectTransform> lobbyContent;
        [SerializeField] private List<RectTransform> loadedGameContent;
        /// <summary>
        /// Made non-interactable while a loaded save is shown and re-enabled in Reset.
        /// FormerlySerializedAs keeps references that were serialized under the earlier field name.
        /// </summary>
        [SerializeField] [FormerlySerializedAs("loadDisableDelectables")] private List<UnityEngine.UI.Selectable> loadDisableSelectables;
        [SerializeField] private Panel hostPanel;
        [SerializeField] private Panel lobbyPanel;
        [SerializeField] private LobbyManager lobbyManager;
        [SerializeField] private MultiplayerStartPane multiplayerStartPane;
        [SerializeField] private SaveLoadManager saveLoadManager;

        private Map currentMapConfig;
        private Action onStartSelected;
        private Action<Map, Image> onPresetSelected;
        private Action<GameData> onMPSaveGameLoaded;
        private Action<InputFieldExtended, Image> onSaveSeed;
        private DOTweenAnimation[] animations;
        /// <summary>
        /// Set by OnLoadMPSaveGame and cleared by Reset. StartHostOnline uses it to choose between
        /// resuming the save and hosting a fresh game.
        /// </summary>
        private GameData loadedGameData;


        /// <summary>
        /// onMapPresetSelected goes both to the start pane and into onPresetSelected. All callbacks
        /// are stored before CreatePresets registers OnPresetSelected, so any selection raised from
        /// then on reaches the caller.
        /// </summary>
        public void Initialize(Action onStartSelected, Action<InputFieldExtended, Image> onSaveSeed,
            Action<int> onSaveGoal, Action<int, MultiplayerTargetScoreType> onSaveTargetScoreTypeAndGoal,
            Action<float, MultiplayerGameSpeedType> onSaveGameSpeed, Action<Map, Image> onMapPresetSelected,
            Action<GameMode> onGameModeChanged, Action<bool> onLegendariesEnabledChanged,
            Action<GameData> onMPSaveGameLoaded)
        {
            this.lobbyManager.Initialize();
            this.multiplayerStartPane.Intitialize(
                onSaveSeed, onSaveGoal, onSaveTargetScoreTypeAndGoal, onSaveGameSpeed, onMapPresetSelected, onGameModeChanged, onLegendariesEnabledChanged);
            // Loaded saves are routed through OnLoadMPSaveGame rather than straight to the caller,
            // so the panel locks its controls before onMPSaveGameLoaded is invoked.
            this.saveLoadManager.onSelectedAndLoaded = OnLoadMPSaveGame;
            this.onMPSaveGameLoaded = onMPSaveGameLoaded;
            this.onStartSelected = onStartSelected;
            this.onPresetSelected = onMapPresetSelected;
            this.onSaveSeed = onSaveSeed;

            this.presetPanel.CreatePresets(OnPresetSelected, this.presetDisplayMode, false);
            // Passing true includes inactive children, so animations on currently hidden content
            // are collected as well.
            animations = GetComponentsInChildren<DOTweenAnimation>(true);
            RebuildLayout();
        }

        protected override void OnDestroy()
        {
            lobbyManager.Uninit();
            base.OnDestroy();
        }

        /// <summary>
        /// The first map entry is selected only when showing the content. A new random seed is
        /// generated in either case, one frame later through OnSetActive.
        /// </summary>
        public void SetContentActiveAndSelectFirstEntry(bool setActive)
        {
            SetContentActive(setActive);
            if (setActive)
            {
                this.presetPanel.SelectFirstMapEntry();
            }
            StartCoroutine(OnSetActive());
        }

        private IEnumerator OnSetActive()
        {
            // Waits one frame, so the seed is written after the content activation done in this
            // frame.
            yield return 0;
            SelectCreateRandomSeed();
        }

        public void RefeshSteamComponents()
        {
            // showSteam is true when Steam is unusable, meaning the lobby is disabled,
            // SteamManager is not initialized, or this is not a Steam project. For example,
            // Initialized being false gives true, which shows the offline-only objects, hides the
            // Steam-only ones and disables the Steam buttons.
            var showSteam = SteamLobby.DisableSteamLobby ||!SteamManager.Initialized || !SteamManager.IsSteamProject;
            foreach(var go in showWhenSteamOffline)
            {
                go.SetActive(showSteam);
            }
            foreach (var go in hideWhenSteamOffline)
            {
                go.SetActive(!showSteam);
            }

            foreach (var button in disableWhenSteamOffline)
            {
                button.interactable = !showSteam;
            }

            RebuildLayout();
        }

        /// <summary>
        /// Receives picks from presetPanel. It forwards the map and the start pane's preview image
        /// to the caller, then refreshes the start pane's game data for that map.
        /// </summary>
        private void OnPresetSelected(Map mapConfig)
        {
            currentMapConfig = mapConfig;
            onPresetSelected?.Invoke(mapConfig, multiplayerStartPane.mapPreviewImage);
            multiplayerStartPane.UpdateGameData(mapConfig);
            RebuildLayout();
        }

        private void OnLoadMPSaveGame(GameData gameData)
        {
            // A null gameData only clears the stored save and leaves the UI as it is.
            loadedGameData = gameData;
            if (gameData != null)
            {
                Debug.LogFormat("%%%%%%%%%%%%%%%%%%%%%%% OnLoadMPSaveGame - GameData:\n{0}", JsonUtility.ToJson(gameData));
                saveLoadManager.ActivateContent(false);
                foreach (var selectable in loadDisableSelectables)
                {
                    selectable.interactable = false;
                }
                foreach (var go in hideWhenLoadedGame)
                {
                    go.SetActive(false);
                }
                ActivateContent(true);
                this.presetPanel.SelectMapEntry(gameData.mapData);
                // Blocks map changes while the loaded save is shown. Reset sets interactable back
                // to true.
                this.presetPanel.GetComponent<CanvasGroup>().interactable = false;
                this.multiplayerStartPane.UpdateGameData(gameData);
                onMPSaveGameLoaded?.Invoke(gameData);
                for (int i = 0; i < loadedGameContent.Count; i++)
                {
                    loadedGameContent[i].gameObject.SetActive(true);
                }
                // The lobby name becomes the loadedGameLobbyNameLoca text in the current language.
                this.lobbyManager.UpdateLobbyName(LocaDB.Get(loadedGameLobbyNameLoca, CurrentSettings.currentLanguage));

                // Placeholders are created only if the saved game is not over. A player is skipped
                // if the map filled up for them, or, in MultiplayerVS only, if they could no
                // longer build. For example, in any other mode a player with MPCannotBuild still
                // gets a placeholder.
                if(gameData.gameOverState != GameOverState.MPGameOver)
                {
                    // Loops up to playerCount while indexing players, so playerCount must not
                    // exceed players.Count.
                    for (int i = 0; i < gameData.playerCount; i++)
                    {
                        if (gameData.players[i].gameOverState != GameOverState.MPMapFull)
                        {
                            if (gameData.gameMode != GameMode.MultiplayerVS || gameData.players[i].gameOverState != GameOverState.MPCannotBuild)
                            {
                                this.lobbyManager.TryCreateDummyPlayer(gameData.players[i].playerId, gameData.players[i].steamName);
                            }
                        }
                    }
                }
            }
        }

        public void SelectHostServerLAN()
        {
            // Asks for a player name, prefilled from PlayerPrefs. Only the Positive option stores
            // the name and starts hosting.
            DialogPanel.Instance.ShowInputDialog(hostLanNameHeadingLoca, hostLanNameTextLoca, dialogNegativeLoca, 
                dialogPositiveLoca,
                (option, name) => 
                {
                    if (option == DialogOption.Positive)
                    {
                        NetworkPlayer.SetPlayerNameFromPlayerPrefs(name);
                        StartHostLAN();
                    }
                },
                true, NetworkPlayer.GetPlayerNameFromPlayerPrefs());
            // Runs as soon as the dialog is shown, not after the user answers.
            RebuildLayout();
        }

        private void StartHostLAN()
        {
            Debug.Log("START HOST LAN...");

            for (int i = 0; i < loadedGameContent.Count; i++)
            {
                loadedGameContent[i].gameObject.SetActive(false);
            }
            foreach (var entry in hostContent)
            {
                entry.gameObject.SetActive(false);
            }
            foreach (var entry in lobbyContent)
            {
                entry.gameObject.SetActive(true);
            }
            hostPanel.SetContentActive(false);
            lobbyPanel.SetContentActive(true);
            RebuildLayout();

            // Any Steam lobby is left and the network manager is stopped before the transport flag
            // is cleared. As a result, StartHost starts on the plain transport and not on whatever
            // was running before.
            if (SteamManager.Initialized && SteamManager.IsSteamProject)
            {
                SteamLobby._steamLobby.LeaveLobby();
            }

            //Start hosting as Simple LAN connection
            NetworkManager._networkManager.Stop();
            NetworkManager._networkManager.UseSteamworksTransport = false;

            NetworkManager._networkManager.StartHost();

            // LAN lobby data always takes the game mode from the start pane, even when a save is
            // loaded.
            lobbyManager.UpdateData(multiplayerStartPane.MultiplayerGameMode);
            RebuildLayout();
        }

        public void SelectHostServerOnline()
        {
            StartHostOnline();
        }

        /// <summary>
        /// Does the same UI swap and network stop as StartHostLAN, but selects the Steamworks
        /// transport. StartHost is not called here. Hosting goes through SteamLobby.HostLobby.
        /// </summary>
        private void StartHostOnline()
        {
            Debug.Log("START HOST ONLINE...");
            for (int i = 0; i < loadedGameContent.Count; i++)
            {
                loadedGameContent[i].gameObject.SetActive(false);
            }
            foreach (var entry in hostContent)
            {
                entry.gameObject.SetActive(false);
            }
            foreach (var entry in lobbyContent)
            {
                entry.gameObject.SetActive(true);
            }
            hostPanel.SetContentActive(false);
            lobbyPanel.SetContentActive(true);
            RebuildLayout();

            if (SteamManager.Initialized && SteamManager.IsSteamProject)
            {
                SteamLobby._steamLobby.LeaveLobby();
            }

            NetworkManager._networkManager.Stop();
            NetworkManager._networkManager.UseSteamworksTransport = true;

            // Outside an initialized Steam project nothing is hosted, and only the UI moves to the
            // lobby view.
            if (SteamManager.Initialized && SteamManager.IsSteamProject)
            {
                // A loaded save that is not over is resumed with its own game mode and the players
                // still in play. Those players are filtered by the same rule as in
                // OnLoadMPSaveGame, but this loop uses players.Count. Otherwise a fresh lobby is
                // hosted with the start pane's mode.
                if (loadedGameData != null && loadedGameData.gameOverState != GameOverState.MPGameOver)
                {
                    List<PlayerData> remainingPlayers = new List<PlayerData>();
                    for(int i = 0; i < loadedGameData.players.Count; i++)
                    {
                        PlayerData loadedPlayer = loadedGameData.players[i];
                        if (loadedPlayer.gameOverState != GameOverState.MPMapFull)
                        {
                            if (loadedGameData.gameMode != GameMode.MultiplayerVS || loadedPlayer.gameOverState != GameOverState.MPCannotBuild)
                            {
                                remainingPlayers.Add(loadedPlayer);
                            }
                        }
                    }

                    // The private-lobby argument is the inverse of IsPublicLobby.
                    SteamLobby._steamLobby.HostLobby(loadedGameData.gameMode, remainingPlayers,
                        !multiplayerStartPane.IsPublicLobby, multiplayerStartPane.CustomLobbyName);
                }
                else
                {
                    SteamLobby._steamLobby.HostLobby(multiplayerStartPane.MultiplayerGameMode,
                        !multiplayerStartPane.IsPublicLobby, multiplayerStartPane.CustomLobbyName);
                }
            }
            RebuildLayout();
        }

        public void SelectCreateRandomSeed()
        {
            string seed = Helper.GenerateRandomSeed();
            // The seed is written into the input field before onSaveSeed runs, because the
            // callback receives the field itself and not the seed string.
            multiplayerStartPane.customSeedInput.text = seed;
            onSaveSeed?.Invoke(multiplayerStartPane.customSeedInput, multiplayerStartPane.mapPreviewImage);
        }

        public void SelectStartGame()
        {
            onStartSelected?.Invoke();
        }

        /// <summary>
        /// Leaves the Steam lobby, then calls Reset. The network manager is stopped only when its
        /// component is active and enabled.
        /// </summary>
        public void SelectCancel()
        {
            ActivateContent(false);
            if (SteamManager.Initialized && SteamManager.IsSteamProject)
            {
                SteamLobby._steamLobby.LeaveLobby();
            }
            Reset();
            if (NetworkManager._networkManager.isActiveAndEnabled)
            {
                NetworkManager._networkManager.Stop();
            }
        }

        /// <summary>
        /// Reverses the changes made by OnLoadMPSaveGame and the two StartHost methods. It then
        /// clears loadedGameData and invokes onMPSaveGameLoaded with null, so the caller is told
        /// that no save is loaded.
        /// </summary>
        private void Reset()
        {
            multiplayerStartPane.Reset();
            DialogPanel.Instance.SetContentActive(false);
            this.hostPanel.SetContentActive(false);
            this.lobbyPanel.SetContentActive(false);
            foreach (var go in hideWhenLoadedGame)
            {
                go.SetActive(true);
            }
            for (int i = 0; i < loadedGameContent.Count; i++)
            {
                loadedGameContent[i].gameObject.SetActive(false);
            }
            foreach (var entry in hostContent)
            {
                entry.gameObject.SetActive(true);
            }
            foreach (var entry in lobbyContent)
            {
                entry.gameObject.SetActive(false);
            }
            foreach (var selectable in loadDisableSelectables)
            {
                selectable.interactable = true;
            }
            // Removes all lobby entries, including placeholders created from a loaded save.
            this.lobbyManager.RemoveAllPlayers();
            this.presetPanel.GetComponent<CanvasGroup>().interactable = true;
            this.presetPanel.SetContentActive(true);
            RebuildLayout();
            loadedGameData = null;
            onMPSaveGameLoaded?.Invoke(null);
        }
    }
}
