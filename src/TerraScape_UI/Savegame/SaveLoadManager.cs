/*
 * Routes save, load, delete and autosave requests for the running game to GameData.loadedData and
 * FileAccess.Instance, and shows confirmation or result dialogs through DialogPanel. Update adds
 * frame time to a counter and triggers an autosave once the configured interval passes, and
 * quitting the application also attempts one. Free mode saves under the localized map name,
 * Sandbox under a custom or prefixed name, and multiplayer autosaves only for an online Steam
 * host. The static instance field, GameData.loadedData and the autosave counter are the state
 * these methods share.
 */
using System;
using System.Collections.Generic;
using Mirror;
using TerraScape.Gameplay;
using TerraScape.Loca;
using TerraScape.Networking;
using TerraScape.Saving;
using TerraScape.Settings;
using UnityEngine;
using TerraScape.UI;
using TerraScape.Utilities;
using Terrascape.Steamworks;

namespace TerraScape.Save
{
    public class SaveLoadManager : TabPanel
    {
        [SerializeField]
        private SavePanel savePanel;
        [SerializeField]
        private LoadPanel loadPanel;
        
        [Header("Autosave")]
        [SerializeField]
        public string autosaveNameLoca = "ui_autosave";
        [SerializeField]
        public string autosaveMPNameLoca = "ui_autosave_mp";
        [SerializeField]
        private AutoSaveInfoPanel autosavePanel;
        
        [Header("Sandbox")]
        [SerializeField]
        public string sanboxPrefixLoca = "ui_creative_mode";
        
        [Header("Multiplayer")]
        [SerializeField]
        public string mpPrefixLoca = "ui_multiplayer";
        [SerializeField]
        public string mpVsLoca = "ui_multiplayer_versus";
        [SerializeField]
        public string mpCoopLoca = "ui_multiplayer_coop";
        [SerializeField]
        public string mpTargetPointsLoca = "ui_target_score";
        
        [Header("Dialog")]
        [SerializeField]
        private string saveHeadingLoca = "ui_save_game_heading";
        [SerializeField]
        private string saveSuccessLoca = "ui_save_game_success";
        [SerializeField]
        private string saveFailLoca = "ui_save_game_fail";
        [SerializeField]
        private string deleteDialogHeadingLoca = "ui_delete";
        [SerializeField]
        private string deleteDialogTextLoca = "ui_delete_question";

        /// <summary>
        /// True while either the save or the load panel reports itself active, so both serialized
        /// panel references must be assigned before this is read.
        /// </summary>
        [SerializeField]
        public bool IsSaveOrLoadPanelActive { get { return savePanel.isActive || loadPanel.isActive; } }

        /// <summary>
        /// Seconds accumulated toward the next timed autosave. It is reset to 0 only when an
        /// autosave fires; while autosave is off or the mode is ineligible it stops growing but
        /// keeps its value.
        /// </summary>
        private float autoSaveTimer = 0;

        /// <summary>
        /// Raised by SetSelectedSaveGame with the loaded GameData on success, or with null when
        /// loading fails.
        /// </summary>
        public Action<GameData> onSelectedAndLoaded = null;


        private static SaveLoadManager instance = null;
        /// <summary>
        /// Returns the instance registered in Awake; before Awake or after OnDestroy it falls back
        /// to a scene search, which can still yield null.
        /// </summary>
        public static SaveLoadManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<SaveLoadManager>();
                }
                return instance;
            }
        }
        
        #region Unity

        public void Awake()
        {
            instance = this;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            instance = null;
        }

        /// <summary>
        /// AutoSaveGame does its own mode and settings checks, so quitting in an ineligible mode
        /// saves nothing; no callback is passed.
        /// </summary>
        private void OnApplicationQuit()
        {
            AutoSaveGame();
        }

        private void Update()
        {
            AutoSaveTimer();
        }

        #endregion

        #region Panel Management

        public void ShowSaveContent(SaveGameType saveGameType)
        {
            savePanel.Show(saveGameType);
        }

        public void HideSaveContent()
        {
            savePanel.Hide();
        }

        public void ShowLoadContent(SaveGameType saveGameType)
        {
            loadPanel.Show(saveGameType);
        }

        public void HideLoadContent()
        {
            loadPanel.Hide();
        }

        public void HideAllContent()
        {
            savePanel.Hide();
            loadPanel.Hide();
        }

        #endregion

        #region Save

        /// <summary>
        /// Chooses the save name by mode: Free uses the localized map name, Sandbox uses the game's
        /// own name if non-empty, otherwise "P - M" where P is the localized prefix and M the map
        /// name. Any other mode returns without invoking the callback.
        /// </summary>
        public void SaveCurrentGameWithDialog(Action<bool> callback = null)
        {
            string loca = "";
            if (GameData.loadedData.GetCurrentGameMode() == GameMode.Free)
            {
                loca = LocaDB.Get(Game.currentGame.currentMapInfo.Loca, CurrentSettings.currentLanguage);
            }
            else if (GameData.loadedData.GetCurrentGameMode() == GameMode.Sandbox)
            {
                string sandboxName = string.Format("{0} - {1}", LocaDB.Get(sanboxPrefixLoca, CurrentSettings.currentLanguage), LocaDB.Get(Game.currentGame.currentMapInfo.Loca, CurrentSettings.currentLanguage));
                loca = string.IsNullOrEmpty(GameData.loadedData.name) ? sandboxName : GameData.loadedData.name;
            }
            else
            {
                return;
            }

            // The caller's callback fires only after the player dismisses the Ok dialog, and it
            // carries the save result rather than the dialog option.
            savePanel.SaveOrPopup(loca, (bool success) =>
            {
                if (success)
                {
                    DialogPanel.Instance.ShowDialog(DialogType.Ok,
                        saveHeadingLoca,
                        saveSuccessLoca, (DialogOption option, string inputValue) =>
                        {
                            callback?.Invoke(success);
                        },
                        true);
                }
                else
                {
                    DialogPanel.Instance.ShowDialog(DialogType.Ok,
                        saveHeadingLoca,
                        saveFailLoca, (DialogOption option, string inputValue) =>
                        {
                            callback?.Invoke(success);
                        },
                        true);
                }
            });
        }

        /// <summary>
        /// Saves the current game without showing a save dialog before
        /// </summary>
        public void SaveCurrentGame(Action<bool> callback = null)
        {
            string loca = "";
            if (GameData.loadedData.GetCurrentGameMode() == GameMode.Free)
            {
                loca = LocaDB.Get(Game.currentGame.currentMapInfo.Loca, CurrentSettings.currentLanguage);
            }
            else if (GameData.loadedData.GetCurrentGameMode() == GameMode.Sandbox)
            {
                string sandboxName = string.Format("{0} - {1}", LocaDB.Get(sanboxPrefixLoca, CurrentSettings.currentLanguage), LocaDB.Get(Game.currentGame.currentMapInfo.Loca, CurrentSettings.currentLanguage));
                loca = string.IsNullOrEmpty(GameData.loadedData.name) ? sandboxName : GameData.loadedData.name;
            }
            else
            {
                return;
            }

            // The file path combines the save directory, the chosen name and
            // GameData.saveAppendix, so two saves with the same name resolve to the same path.
            string savePath = FileAccess.FilenameToPath(FileAccess.Instance.GetSaveGamePath(), loca, GameData.saveAppendix);

            SaveAs(savePath, (bool success) => {
                // The callback receives true only when SaveAs succeeded and autosavePanel is
                // assigned; either condition failing reports false.
                if (success && autosavePanel != null)
                {
                    if (GameData.loadedData.GetCurrentGameMode() == GameMode.Free)
                    {
                        // In Free mode the caller is told only after the highscore save completes;
                        // the highscore result itself is ignored and success is passed through.
                        GameManager.highscores.Save((bool highscoresSuccess) =>
                        {
                            callback?.Invoke(success);
                        });
                    }
                    else
                    {
                        callback?.Invoke(success);
                    }
                    // Runs right after the highscore save is started, without waiting for its
                    // callback.
                    autosavePanel.ActivateContent();
                }
                else
                {
                    callback?.Invoke(false);
                }
            });
        }

        /// <summary>
        /// Counts time only while a game is loaded, the mode is Free or multiplayer, and autosave
        /// is enabled either by the player setting or by alwaysAutoSave.
        /// </summary>
        private void AutoSaveTimer()
        {
            if (Game.currentGame != null && GameData.loadedData != null)
            {
                if (GameData.loadedData.GetCurrentGameMode() == GameMode.Free || GameData.loadedData.IsCurrentGameModeMultiplayer())
                {
                    if (CurrentSettings.ReadCurrentAutosaveEnabledAsBoolean() || (GameSettings.gameSettings != null && GameSettings.gameSettings.alwaysAutoSave))
                    {
                        autoSaveTimer += Time.deltaTime;
                        // Example: with autoSaveTime 300 at about 60 frames per second, the save
                        // fires after roughly 18000 frames, and any overshoot past 300 is
                        // discarded by the reset.
                        if (autoSaveTimer >= GameSettings.gameSettings.autoSaveTime)
                        {
                            autoSaveTimer = 0;
                            AutoSaveGame();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Plain forward to AutoSave, kept as a separate entry point.
        /// </summary>
        public void AutoSaveGame(Action<bool> onSaved = null)
        {
            AutoSave(onSaved);
        }

        /// <summary>
        /// Reports false when no game or data is loaded, and for any mode that is neither Free nor
        /// multiplayer, so Sandbox games never autosave.
        /// </summary>
        public void AutoSave(Action<bool> onSaved = null)
        {
            if (Game.currentGame != null && GameData.loadedData != null)
            {
                if (GameData.loadedData.GetCurrentGameMode() == GameMode.Free)
                {
                    AutoSaveCurrentFreeGame(onSaved);
                }
                else if (GameData.loadedData.IsCurrentGameModeMultiplayer())
                {
                    AutoSaveCurrentMultiplayerGame(onSaved);
                }
                else
                {
                    onSaved?.Invoke(false);
                }
            }
            else
            {
                onSaved?.Invoke(false);
            }
        }

        /// <summary>
        /// Rechecks the autosave setting because it can be called directly. When autosave is
        /// disabled, a Free game still saves highscores before reporting false.
        /// </summary>
        public void AutoSaveCurrentFreeGame(Action<bool> onSaved = null)
        {
            if (CurrentSettings.ReadCurrentAutosaveEnabledAsBoolean() || (GameSettings.gameSettings != null && GameSettings.gameSettings.alwaysAutoSave))
            {
                SaveCurrentGame(onSaved);
            }
            else
            {
                if (GameData.loadedData.GetCurrentGameMode() == GameMode.Free)
                {
                    GameManager.highscores.Save((bool highscroresSuccess) =>
                    {
                        onSaved?.Invoke(false);
                    });
                }
                else
                {
                    onSaved?.Invoke(false);
                }
            }
        }

        public void AutoSaveCurrentMultiplayerGame(Action<bool> onSaved = null)
        {
            // Multiplayer autosave requires this client to be the host, the Steam lobby to be
            // enabled, Steam to be initialized for a Steam build, and the session not to be LAN;
            // otherwise it reports false.
            if (NetworkClient.activeHost && !SteamLobby.DisableSteamLobby && SteamManager.Initialized && SteamManager.IsSteamProject && !TerraScape.Networking.NetworkManager._networkManager.isLanGame)
            {
                if (CurrentSettings.ReadCurrentAutosaveEnabledAsBoolean() || (GameSettings.gameSettings != null && GameSettings.gameSettings.alwaysAutoSave))
                {
                    // Saves through GameData's own Save with the autosave flag set, not through a
                    // path named after the map as SaveCurrentGame does.
                    Instance.Save((bool success) =>
                    {
                        if (success)
                        {
                            if (autosavePanel != null)
                            {
                                autosavePanel.ActivateContent();
                            }
                        }
                        onSaved?.Invoke(success);
                    },
                    true); 
                }
                else
                {
                    // With autosave disabled, GetData is still called on the loaded data, and no
                    // return value is used before false is reported.
                    GameData.loadedData.GetData();
                    onSaved?.Invoke(false);
                }
            }
            else
            {
                onSaved?.Invoke(false);
            }
        }
        #endregion

        #region Load


        /// <summary>
        /// These query methods forward unchanged to FileAccess.Instance, which invokes the
        /// callbacks with the save paths it finds.
        /// </summary>
        public void GetAllSaveGames(SaveGameType saveGameType, Action<List<string>> callback, bool orderedByDate = true)
        {
            FileAccess.Instance.GetAllSaveGames(saveGameType, callback, orderedByDate);
        }
        
        public void GetAllSaveGamesSinceDate(SaveGameType saveGameType, Action<List<string>> callback, DateTime sinceDate, bool orderedByDate = true)
        {
            FileAccess.Instance.GetAllSaveGamesSinceDate(saveGameType, callback, sinceDate, orderedByDate);
        }
        
        public void GetAutoSaveGame(SaveGameType saveGameType, Action<string> callback)
        {
            FileAccess.Instance.GetAutoSaveGame(saveGameType, callback);
        }
        
        /// <summary>
        /// The callback receives a nullable value, so callers must handle a missing result.
        /// </summary>
        public void GetBasicInfosFrom(string savePath, Action<BasicGameDataInfos?> callback)
        {
            GameData.loadedData.GetBasicInfosFrom(savePath, callback);
        }
        
        /// <summary>
        /// The current highscore is added and saved right after the save starts, whether or not
        /// loaded data exists and without waiting for the save result.
        /// </summary>
        public void Save(Action<bool> callback = null, bool autosave = false)
        {
            if (GameData.loadedData != null)
            {
                GameData.loadedData.Save(callback, autosave);
            }
            else
            {
                callback?.Invoke(false);
            }
            
            GameManager.AddCurrentHighscoreAndSave();
        }

        /// <summary>
        /// Behaves like Save but writes to the given path; the highscore step likewise runs
        /// regardless of the outcome.
        /// </summary>
        public void SaveAs(string path, Action<bool> callback = null)
        {
            if (GameData.loadedData != null)
            {
                GameData.loadedData.SaveAs(path, callback);
            }
            else
            {
                callback?.Invoke(false);
            }
            
            GameManager.AddCurrentHighscoreAndSave();
        }

        /// <summary>
        /// Forwards directly to GameData.loadedData, which must be non-null here because there is
        /// no fallback callback.
        /// </summary>
        public void Load(Action<GameData> callbackSuccess = null, Action callbackFailure = null, bool autosave = false)
        {
            GameData.loadedData.Load(callbackSuccess, callbackFailure, autosave);
        }

        public void LoadFrom(string savePath, Action<GameData> callbackSuccess = null, Action callbackFailure = null)
        {
            GameData.loadedData.LoadFrom(savePath, callbackSuccess, callbackFailure);
        }

        /// <summary>
        /// Fades the overlay in first when one exists, then loads the file. Success switches to the
        /// Game scene, while failure removes the loading screen and calls Show(false) on the
        /// overlay.
        /// </summary>
        public void LoadFromAndStart(string savePath)
        {
            Action playAction = () =>
            {
                GameManager.TryShowLoadingScreen();
                Instance.LoadFrom(savePath, (GameData gameData) => {
                    SceneLoader.LoadAddressableSceneStatic(SceneLoader.Scene.Game);
                },
                () => {
                    // Failed
                    LoadingScreen.DestroyScreen();
                    if (OverlayPanel.Instance != null)
                    {
                        OverlayPanel.Instance.Show(false);
                    }
                });

            };

            if (OverlayPanel.Instance != null)
            {
                OverlayPanel.Instance.StartFadeIn(playAction);
            }
            else
            {
                playAction();
            }
        }

        #endregion

        #region Delete

        /// <summary>
        /// The file is deleted only after a positive answer; declining closes the dialog without
        /// invoking the callback.
        /// </summary>
        public void Delete(string path, Action callback = null)
        {
            DialogPanel.Instance.ShowDialog(DialogType.YesNo, deleteDialogHeadingLoca, deleteDialogTextLoca, (DialogOption dialogOption, string inputValue) =>
            {
                if (dialogOption == DialogOption.Positive)
                {
                    FileAccess.Instance.Delete(path, callback);
                }
            });
        }
        #endregion

        #region UI
        /// <summary>
        /// Loads the chosen file through LoadFrom and forwards the outcome to onSelectedAndLoaded,
        /// with null standing for a failed load.
        /// </summary>
        public void SetSelectedSaveGame(string savePath)
        {
            Instance.LoadFrom(savePath, (GameData gameData) => {
                onSelectedAndLoaded?.Invoke(gameData);
            },
            () => {
                onSelectedAndLoaded?.Invoke(null);
            });
        }
        #endregion
    }
}
