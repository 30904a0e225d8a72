/*
 * Lists the save games of the chosen type as slot widgets and lets the player load or delete one.
 * Show stores the save type and activates the panel, and activation triggers ListSaves. ListSaves
 * runs a coroutine that destroys the old slots, waits a frame, optionally adds an autosave slot
 * first, then requests all save paths and builds one slot per frame. Once the slots are built it
 * rebuilds the layout, the navigation and the initial selection. Choosing a slot autosaves the
 * current game before selecting or loading it, and deleting a slot rebuilds the list.
 */
using System.Collections.Generic;
using TerraScape.Settings;
using TerraScape.UI;
using UnityEngine;
using UnityEngine.UI;
using Selectable = UnityEngine.UI.Selectable;

namespace TerraScape.Save
{
    public class LoadPanel : Panel
    {
        [SerializeField] private string loadTextLoca = "ui_load";
        [SerializeField] private string loadDescriptionLoca = "ui_load_game_text";
        [SerializeField] private string selectButtonLoca = "ui_load";
        [SerializeField] private bool createExplicitNavigation = true;
        [SerializeField] private bool showAutoSave;
        [SerializeField] private SaveSlot saveSlotPrefab;
        [SerializeField] private RectTransform saveSlotsContainer;
        [SerializeField] private bool showDialogOnLoad = false;
        [SerializeField] private UnityEngine.Events.UnityEvent onLoad;
        [SerializeField] private Button closeButton;
        /// <summary>
        /// Every slot this panel instantiates, including the autosave slot, so the next listing can
        /// destroy them all.
        /// </summary>
        private List<SaveSlot> saveSlots = new List<SaveSlot>();
        private List<Selectable> selectables = new List<Selectable>();
        /// <summary>
        /// Set by Show; it picks which saves are queried and whether choosing a slot selects or
        /// loads it.
        /// </summary>
        private SaveGameType saveGameType;

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The panel can be destroyed while shown, which would otherwise leave keyboard actions
            // disabled.
            CurrentSettings.keyboardActionsDisabled = false;
        }

        public void ShowForSingleplayer()
        {
            Show(SaveGameType.Sigleplayer);
        }

        public void ShowForMultiplayer()
        {
            Show(SaveGameType.Multiplayer);
        }

        public void Show(SaveGameType saveGameType)
        {
            this.saveGameType = saveGameType;
            ActivateContent(true);
        }

        public void Hide()
        {
            ActivateContent(false);
        }

        public override void ActivateContent(bool activate = true, System.Action callback = null, bool tryUseHook = true)
        {
            base.ActivateContent(activate, callback, tryUseHook);
            if (activate)
            {
                ListSaves();
            }
            // The flag follows visibility: true while the panel is shown, false once it is hidden.
            CurrentSettings.keyboardActionsDisabled = activate;
        }

        public void ListSaves()
        {
            // Listing only starts while isActive is set, so a delete that finishes after the panel
            // is hidden does not rebuild the slots.
            if (isActive)
                StartCoroutine(ListSaveSlots());
        }

        private System.Collections.IEnumerator ListSaveSlots()
        {
            foreach (var saveSlot in saveSlots)
            {
                Destroy(saveSlot.gameObject);
            }
            // Destroy takes effect later in the frame, so the list is cleared now and the
            // following yield lets the old objects go before new ones are added.
            saveSlots.Clear();

            // Wait to destroy all save slots
            yield return 0;

            // Wrapped in an action so it can run either at once or after the autosave query
            // returns, so any autosave slot is instantiated first and sits at the top of the
            // container.
            System.Action showSaveGames = () =>
            {
                SaveLoadManager.Instance.GetAllSaveGames(saveGameType, (saveGamePaths) =>
                {
                    StartCoroutine(CreateSaveSlots(saveGamePaths));
                }, true);
            };

            if (showAutoSave)
            {
                SaveLoadManager.Instance.GetAutoSaveGame(saveGameType, (autosave) =>
                {
                    if (!string.IsNullOrEmpty(autosave))
                    {
                        // Display name: the file name taken from the path, with every occurrence
                        // of the save appendix text removed.
                        string saveName = Saving.FileAccess.PathToFilename(autosave, "").Replace(Gameplay.GameData.saveAppendix, "");
                        SaveSlot saveSlot = Instantiate(saveSlotPrefab, saveSlotsContainer);
                        // Unlike listed saves, the autosave slot gets a null delete handler and a
                        // true first flag.
                        saveSlot.Initialize(autosave, saveName, selectButtonLoca, OnSelect, null, true, true);
                        saveSlots.Add(saveSlot);
                    }
                    showSaveGames();
                });
            }
            else
            {
                showSaveGames();
            }
        }

        private System.Collections.IEnumerator CreateSaveSlots(List<string> saveGamePaths)
        {
            if (saveGamePaths != null)
            {
                foreach (var path in saveGamePaths)
                {
                    string saveName = Saving.FileAccess.PathToFilename(path, "").Replace(Gameplay.GameData.saveAppendix, "");
                    SaveSlot saveSlot = Instantiate(saveSlotPrefab, saveSlotsContainer);
                    saveSlot.Initialize(path, saveName, selectButtonLoca, OnSelect, OnDelete, false, true);
                    saveSlots.Add(saveSlot);
                    // Builds one slot per frame instead of all at once.
                    yield return 0;
                }
            }

            // One more frame passes before the layout rebuild, so navigation and selection work on
            // the final set of slots.
            yield return 0;
            RebuildLayout();
            CreateExplicitNavigation();
            SetFirstSelection();
        }

        private void SetFirstSelection()
        {
            GameObject firstSelected = null;

            // When no slots are saved, select the close button
            if (saveSlots == null || saveSlots.Count == 0)
            {
                // With no slots, focus goes to the close button so keyboard or pad input still has
                // a target; if only an autosave exists, it is slot 0.
                firstSelected = this.closeButton.gameObject;
            }
            else
            {
                firstSelected = saveSlots[0].SelectButton.gameObject;
            }

            SelectionManager.Selection = firstSelected;
            UiManager.SetLastPanelSelection(firstSelected);
        }

        // >>>>>>>>>> Navigation
        private void CreateExplicitNavigation()
        {
            // With no slots, no navigation is generated.
            if (saveSlots == null || saveSlots.Count == 0)
            {
                return;
            }

            // One group per slot, each holding the delete then the select button, plus the close
            // button last; e.g. 3 slots give 4 groups, indices 0–2 the slots and 3 the close
            // button.
            SelectableGroup[] selectableGroups = new SelectableGroup[saveSlots.Count + 1];
            for (int i = 0; i < saveSlots.Count; i++)
            {
                selectableGroups[i] = new SelectableGroup(new List<Selectable>() { saveSlots[i].DeleteButton, saveSlots[i].SelectButton });
            }

            selectableGroups[selectableGroups.Length - 1] = new SelectableGroup(closeButton);

            // Generate
            NavigationCreator.GenerateVerticalNavigationValidated(ref selectableGroups);
        }
        // <<<<<<<<<< Navigation

        private void OnSelect(string path)
        {
            // A confirmation appears only if showDialogOnLoad is set and autosave is disabled in
            // the settings; in both paths the current game is autosaved first and its success
            // value is ignored.
            if (showDialogOnLoad && !CurrentSettings.ReadCurrentAutosaveEnabledAsBoolean())
            {
                DialogPanel.Instance.ShowDialog(DialogType.YesNo, loadTextLoca, loadDescriptionLoca, (option, ginput) =>
                {
                    if (option == DialogOption.Positive)
                    {
                        // Save current game as autosave
                        SaveLoadManager.Instance.AutoSaveGame((success) =>
                        {
                            onLoad?.Invoke();
                            // The keyboard flag is cleared here, before selecting or loading,
                            // whether or not the panel is hidden.
                            CurrentSettings.keyboardActionsDisabled = false;
                            if (this.saveGameType == SaveGameType.Multiplayer)
                            {
                                // Multiplayer only records the chosen path; singleplayer loads it
                                // and starts.
                                SaveLoadManager.Instance.SetSelectedSaveGame(path);
                            }
                            else
                            {
                                SaveLoadManager.Instance.LoadFromAndStart(path);
                            }
                        });
                    }
                });
            }
            else
            {
                SaveLoadManager.Instance.AutoSaveGame((success) =>
                {
                    onLoad?.Invoke();
                    CurrentSettings.keyboardActionsDisabled = false;
                    if (this.saveGameType == SaveGameType.Multiplayer)
                    {
                        SaveLoadManager.Instance.SetSelectedSaveGame(path);
                    }
                    else
                    {
                        SaveLoadManager.Instance.LoadFromAndStart(path);
                    }
                });
            }
        }

        private void OnDelete(string path)
        {
            // Once the delete completes, the list is rebuilt so the removed slot disappears.
            SaveLoadManager.Instance.Delete(path, () =>
            {
                ListSaves();
            });
        }
    }
}
