/*
 * Runs the in-game escape menu. Its buttons call the Select methods, which pass work to
 * GameManager (continue, retry, main menu, quit) or to SaveLoadManager (save, load), mostly behind
 * a yes/no DialogPanel whose positive callback carries out the action. ActivateMenuPanel shows or
 * hides the panel. On showing it refreshes the save, load and retry buttons and the seed text for
 * the loaded game mode; on hiding it closes any open dialog. A static instance is set in Awake,
 * looked up on demand and cleared in OnDestroy.
 */
using System;
using TerraScape.Gameplay;
using TerraScape.Loca;
using TerraScape.Networking;
using TerraScape.Save;
using TerraScape.Settings;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.UI
{
    public class EscMenuPanel : Panel
    {
        [SerializeField]
        private RectTransform escMenuContent;

        [SerializeField]
        private SettingsPanel settingsPanel;

        [SerializeField]
        private InputFieldExtended mapInfoText;

        [SerializeField]
        private Button loadButton;

        [SerializeField]
        private Button saveButton;

        [SerializeField]
        private Button saveAndQuitButton;

        [SerializeField]
        private Button retryButton;

        [SerializeField]
        private Button DEBUG_saveAsButton;

        /// <summary>
        /// Localization keys handed to DialogPanel as dialog headings, descriptions and yes/no
        /// button labels.
        /// </summary>
        [Header("Locas")]
        [SerializeField]
        private string saveHeadingLoca = "ui_save_game_heading";

        [SerializeField]
        private string saveTextLoca = "ui_save_game_text";

        [SerializeField]
        private string saveSuccessLoca = "ui_save_game_success";

        [SerializeField]
        private string saveFailLoca = "ui_save_game_fail";

        [SerializeField]
        private string quitHeadingLoca = "ui_quit_game_heading";

        [SerializeField]
        private string quitTextLoca = "ui_quit_game_text";

        [SerializeField]
        private string quitTextLongLoca = "ui_quit_game_text_long";

        [SerializeField]
        private string quitSaveTextLoca = "ui_quit_game_save_text";

        [SerializeField]
        private string retryHeadingLoca = "ui_retry_game_heading";

        [SerializeField]
        private string retryTextLoca = "ui_retry_game_text";

        [SerializeField]
        private string mainMenuHeadingLoca = "ui_back_to_mainmenu_heading";

        [SerializeField]
        private string mainMenuTextLoca = "ui_back_to_mainmenu_text";

        [SerializeField]
        private string mainMenuAutosaveTextLoca = "ui_back_to_mainmenu_autosave_text";

        [SerializeField]
        private string quitMultiplayerHeadingLoca = "ui_multiplayer_leave_session";

        /// <summary>
        /// Used when the local player is the host or not connected; the client key below replaces
        /// it for a connected non-host.
        /// </summary>
        [SerializeField]
        private string quitMultiplayerServerDescriptionLoca = "ui_multiplayer_action_will_end_session";

        [SerializeField]
        private string quitMultiplayerClientDescriptiongLoca = "ui_multiplayer_action_cant_rejoin";

        [SerializeField]
        private string yesLoca = "ui_yes";

        [SerializeField]
        private string noLoca = "ui_no";

        [SerializeField]
        private string okLoca = "ui_ok";

        [SerializeField]
        private string mapInfoSeperatorLoca = "ui_hyphen_seperator";

        /// <summary>
        /// Doubles as a one-shot flag: GenerateExplicitNavigation clears it after its first run, so
        /// navigation is built only once per panel instance.
        /// </summary>
        [SerializeField]
        [Tooltip("Searches for Selectables with the navigation mode set to Automatic and creates an explicit vertical navigation.")]
        private bool generateExplicitNavigation = true;

        private static EscMenuPanel instance;

        public SettingsPanel SettingsPanel
        {
            get { return settingsPanel; }
        }


        public bool isSettingsPanelActive
        {
            get { return settingsPanel.isActive; }
        }

        public bool isDialogActive
        {
            get { return DialogPanel.Instance.isActive;  }
        }

        /// <summary>
        /// True when the menu itself, the settings panel, a dialog or a save/load panel is showing.
        /// </summary>
        public bool isAnyContentActive
        {
            get { return settingsPanel.isActive || DialogPanel.Instance.isActive || SaveLoadManager.Instance.IsSaveOrLoadPanelActive || isActive; }
        }

        /// <summary>
        /// Same check without the menu's own state, so it tells whether a sub-view is open on top
        /// of the menu.
        /// </summary>
        public bool isAnyContentActiveWithoutIfself
        {
            get { return settingsPanel.isActive || DialogPanel.Instance.isActive || SaveLoadManager.Instance.IsSaveOrLoadPanelActive; }
        }

        /// <summary>
        /// Falls back to a scene search when Awake has not run yet or OnDestroy cleared the field;
        /// if no panel exists in the scene, it returns null.
        /// </summary>
        public static EscMenuPanel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<EscMenuPanel>();
                }
                return instance;
            }
        }

        private void Awake()
        {
            instance = this;
        }

        public override void Start()
        {
            base.Start();
            
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Without this reset, the next Instance access would keep the destroyed panel instead
            // of searching the scene again.
            instance = null;
        }

        public void UpdateSeedText()
        {
            // The seed shows only in Free, Sandbox and multiplayer modes. Other modes write an
            // empty string, so a seed from an earlier game never lingers.
            if (GameData.loadedData.GetCurrentGameMode() == GameMode.Free
                   || GameData.loadedData.GetCurrentGameMode() == GameMode.Sandbox
                   || GameData.loadedData.IsCurrentGameModeMultiplayer())
            {
                mapInfoText.text = GameData.loadedData.mapData.seed;
            }
            else
            {
                mapInfoText.text = "";
            }
        }

        public void UpdateSaveButton()
        {
            // Saving is allowed in Free and Sandbox. In multiplayer it is allowed only for the
            // host of a Steam (non-LAN) session with the Steam lobby enabled and Steam
            // initialized. Example: a connected co-op client ends with save, load and retry all
            // disabled.
            bool saveButtonState = GameData.loadedData.GetCurrentGameMode() == GameMode.Free
                || GameData.loadedData.GetCurrentGameMode() == GameMode.Sandbox;

            //Save button is interactable when host
            // dont allow for local lan sessions due introducted save limitations for multiplayer saves 
            if (GameData.loadedData.IsCurrentGameModeMultiplayer()
                && !Terrascape.Steamworks.SteamLobby.DisableSteamLobby
                && Terrascape.Steamworks.SteamManager.Initialized
                && Terrascape.Steamworks.SteamManager.IsSteamProject
                && !NetworkManager._networkManager.isLanGame
                && Mirror.NetworkClient.activeHost)
            {
                saveButtonState = true;
            }

            saveButton.interactable = saveButtonState;
            // Load and retry are disabled in every multiplayer mode, host or client.
            loadButton.interactable = !GameData.loadedData.IsCurrentGameModeMultiplayer();
            retryButton.interactable = !GameData.loadedData.IsCurrentGameModeMultiplayer();
        }

        public void SelectContinue()
        {
            GameManager.Continue();
        }

        public void SelectSave()
        {
            // Free saves straight through a dialog, Sandbox opens the singleplayer save list, and
            // multiplayer opens the multiplayer list only for the host. Any other mode does
            // nothing.
            if (GameData.loadedData.GetCurrentGameMode() == GameMode.Free)
            {
                SaveLoadManager.Instance.SaveCurrentGameWithDialog();
            }
            else if (GameData.loadedData.GetCurrentGameMode() == GameMode.Sandbox)
            {
                SaveLoadManager.Instance.ShowSaveContent(SaveGameType.Sigleplayer);
            }
            else if (GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerVS
                || GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop)
            {
                if (Mirror.NetworkClient.activeHost) //check for host
                {
                    SaveLoadManager.Instance.ShowSaveContent(SaveGameType.Multiplayer);
                }
            }
        }

        public void SelectSaveAs()
        {
            // Unlike SelectSave, Free mode opens the save list here instead of saving in place.
            if (GameData.loadedData.GetCurrentGameMode() == GameMode.Free
                || GameData.loadedData.GetCurrentGameMode() == GameMode.Sandbox)
            {
                SaveLoadManager.Instance.ShowSaveContent(SaveGameType.Sigleplayer);
            }
            else if (GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerVS
                || GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop)
            {
                if (Mirror.NetworkClient.activeHost) //check for host
                {
                    SaveLoadManager.Instance.ShowSaveContent(SaveGameType.Multiplayer);
                }
            }
        }

        public void SelectLoad()
        {
            SaveLoadManager.Instance.ShowLoadContent(SaveGameType.Sigleplayer);
        }

        public void SelectRetry()
        {
            SelectRetry(null);
        }

        /// <summary>
        /// onPositive runs before GameManager.Retry, so the caller can act before the game resets.
        /// Choosing no does nothing.
        /// </summary>
        public void SelectRetry(Action onPositive = null)
        {
            DialogPanel.Instance.ShowYesNoDialog(retryHeadingLoca, retryTextLoca, noLoca, yesLoca, (option, inputValue) =>
            {
                if (option == DialogOption.Positive)
                {
                    onPositive?.Invoke();
                    GameManager.Retry();
                }
            });
        }

        public void SelectSettings()
        {
            ActivateSettingsPanel();
        }

        public void SelectMainMenu()
        {
            SelectMainMenu(null);
        }

        public void SelectMainMenu(Action onPositive = null)
        {
            // The autosave wording is picked when the autosave setting is on, since confirming
            // triggers an autosave below.
            string description = CurrentSettings.ReadCurrentAutosaveEnabledAsBoolean() ? mainMenuAutosaveTextLoca : mainMenuTextLoca;

            if (GameData.loadedData.IsCurrentGameModeMultiplayer())
            {
                string tmp = quitMultiplayerServerDescriptionLoca;
                if(!Mirror.NetworkClient.activeHost && Mirror.NetworkClient.isConnected)
                {
                    tmp = quitMultiplayerClientDescriptiongLoca;
                }
                // In multiplayer the description becomes the leave-session key and the chosen
                // server or client key, joined by a newline.
                description = string.Format("{0} \n {1}", quitMultiplayerHeadingLoca, tmp);
            }

            DialogPanel.Instance.ShowYesNoDialog(mainMenuHeadingLoca, description, noLoca, yesLoca, (option, inputValue) =>
            {
                if (option == DialogOption.Positive)
                {
                    // The main menu opens inside the autosave callback, after the save attempt
                    // finishes, whatever its success value.
                    SaveLoadManager.Instance.AutoSaveGame(success =>{
                        onPositive?.Invoke();
                        GameManager.OpenMainMenu();
                    });
                }
            });
        }

        public void SelectSaveQuit()
        {
            // The game quits only if the save reports success. A failed or cancelled save leaves
            // the game running.
            SaveLoadManager.Instance.SaveCurrentGameWithDialog(success => 
            {
                if (success)
                {
                    GameManager.SaveQuit();
                }
            });
        }

        public void SelectQuit()
        {
            // Uses the same multiplayer description rule as SelectMainMenu, but quitting does no
            // autosave.
            string description = quitTextLongLoca;

            if (GameData.loadedData.IsCurrentGameModeMultiplayer())
            {
                string tmp = quitMultiplayerServerDescriptionLoca;
                if (!Mirror.NetworkClient.activeHost && Mirror.NetworkClient.isConnected)
                {
                    tmp = quitMultiplayerClientDescriptiongLoca;
                }
                description = string.Format("{0} \n {1}", quitMultiplayerHeadingLoca, tmp);
            }

            DialogPanel.Instance.ShowYesNoDialog(quitHeadingLoca, description, noLoca, yesLoca, (option, inputValue) =>
            {
                if (option == DialogOption.Positive)
                {
                    GameManager.Quit();
                }
            });
        }


        public void HideDialog()
        {
            DialogPanel.Instance.ShowDialog(false);
        }

        public void TogglePause()
        {
            GameManager.TogglePause();
        }

        public void ActivateMenuPanel(bool activate = true)
        {
            ActivateContent(activate);
            
            // Button states and seed text are refreshed on every opening because the game mode and
            // host role can change between openings.
            if (activate)
            {
                UpdateSaveButton();
                UpdateSeedText();
            }
            else
            {
                // Closing the menu also closes its dialog, so a confirmation never stays open
                // without the menu.
                HideDialog();
            }

            // Runs on both show and hide, but it only acts the first time because of the one-shot
            // flag.
            GenerateExplicitNavigation();
        }

        public void ActivateSettingsPanel(bool activate = true)
        {
            settingsPanel.ActivateContent(activate);
        }

        private void GenerateExplicitNavigation()
        {
            if (!generateExplicitNavigation) return;
            
            // GetComponentsInChildren without includeInactive skips inactive children, so only
            // buttons active at that moment are linked.
            UnityEngine.UI.Selectable[] selectables = content.GetComponentsInChildren<UnityEngine.UI.Selectable>();
            
            NavigationCreator.GenerateVerticalNavigationValidated(ref selectables, NavigationValidator.Default, NavigationValidator.IgnoreNoneNavigation);

            generateExplicitNavigation = false;
        }

    }
}
