/*
 * Lists existing saves of the chosen type and writes the current game to a new or existing file.
 * Activation fills the name input with a localized, timestamped default and rebuilds the slots in
 * a coroutine. Each existing slot offers overwrite or delete, and a separate new-save slot is
 * shown only while the save count is under the configured limit. Named saves go through
 * SaveOrPopup, which builds the full path, checks whether the file exists, asks before
 * overwriting, and then calls SaveAs. SaveAs relists the saves, fires the result callback and
 * events, and shows a success or failure dialog. A shared keyboard-actions flag is set while the
 * panel is shown.
 */
using System.Collections.Generic;
using TerraScape.Settings;
using TerraScape.UI;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.Save
{
    public class SavePanel : Panel
    {
        [Header("Loca")]
        [SerializeField] private string saveNewOkLoca = "ui_ok";
        [SerializeField] private string saveNewCancelLoca = "ui_cancel";
        [SerializeField] private string selectButtonLoca = "ui_override";
        [SerializeField] private string saveHeadingLoca = "ui_save_game_heading";
        [SerializeField] private string saveTextLoca = "ui_save_game_text";
        [SerializeField] private string newSaveTextLoca = "ENTER_NEW_SAVE_NAME";
        [SerializeField] private string saveOverrideDialogTextLoca = "ui_save_override";
        [SerializeField] private string saveSuccessLoca = "ui_save_game_success";
        [SerializeField] private string saveFailLoca = "ui_save_game_fail";
        [SerializeField] private string defaultSaveNameLoca = "ui_save_game_heading";
        [SerializeField] private bool createExplicitNavigation = true;
        [SerializeField] private SaveSlot saveSlotPrefab;
        [SerializeField] private RectTransform saveSlotsContainer;
        [SerializeField] private TMPro.InputFieldExtended newSaveNameInput;
        [SerializeField] private Button newSaveButton;
        [SerializeField] private SaveSlot newSaveSlot;
        [SerializeField] private UnityEngine.Events.UnityEvent onSaveSuccess;
        [SerializeField] private UnityEngine.Events.UnityEvent onSaveFail;
        [SerializeField] private Button closeButton;
        private List<SaveSlot> saveSlots = new List<SaveSlot>();
        /// <summary>
        /// Set by Show; it picks the save directory, the slot limit and which saves are listed.
        /// </summary>
        private SaveGameType saveGameType;

        public override void Start()
        {
            base.Start();
            // Keeps the save button interactable only while the name input is non-empty.
            newSaveNameInput.onValueChanged.AddListener(UpdateSaveButtonState);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Resets the flag in case the panel is destroyed while shown.
            CurrentSettings.keyboardActionsDisabled = false;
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
            // The flag follows visibility: true while shown, false once hidden.
            CurrentSettings.keyboardActionsDisabled = activate;
        }

        public void ListSaves(bool showNewSaveSlot = true)
        {
            // The default name is reset on every call, even when the panel is inactive and no
            // listing starts; after a save this replaces whatever name was typed.
            SetDefaultSaveName();
            if (isActive)
                StartCoroutine(ListSaveSlots(showNewSaveSlot));
        }

        private void SetDefaultSaveName()
        {
            string baseName = Loca.LocaDB.Get(defaultSaveNameLoca, CurrentSettings.currentLanguage);
            // The result is the localized base name, a space, then the current timestamp string.
            newSaveNameInput.text = $"{baseName} {new Utilities.Timestamp().dateTimeString}";
        }

        private System.Collections.IEnumerator ListSaveSlots(bool showNewSaveSlot = true)
        {
            foreach (var saveSlot in saveSlots)
            {
                Destroy(saveSlot.gameObject);
            }

            saveSlots.Clear();

            // Wait to destroy all save slots
            yield return 0;

            // Paths are requested only after the destroyed slots have had a frame to go away.
            SaveLoadManager.Instance.GetAllSaveGames(saveGameType, (saveGamePaths) =>
            {
                StartCoroutine(CreateSaveSlots(saveGamePaths, showNewSaveSlot));
            }, true);
        }

        private System.Collections.IEnumerator CreateSaveSlots(List<string> saveGamePaths, bool showNewSaveSlot)
        {
            if (saveGamePaths != null)
            {
                bool isNewSaveGameAllowed = false;
                if (saveGameType == SaveGameType.Multiplayer)
                {
                    // For example, with a limit of 5, four existing saves show the new-save slot
                    // (if showNewSaveSlot) and five hide it; with null paths its state is left
                    // unchanged.
                    isNewSaveGameAllowed = saveGamePaths.Count < Settings.GameSettings.gameSettings.maxMPSaveSlotCount;
                }
                else
                {
                    isNewSaveGameAllowed = saveGamePaths.Count < Settings.GameSettings.gameSettings.maxSaveSlotCount;
                }
                newSaveSlot.gameObject.SetActive(showNewSaveSlot && isNewSaveGameAllowed);

                foreach (var path in saveGamePaths)
                {
                    string saveName = Saving.FileAccess.PathToFilename(path, "").Replace(Gameplay.GameData.saveAppendix, "");
                    SaveSlot saveSlot = Instantiate(saveSlotPrefab, saveSlotsContainer);
                    // Existing slots get both an overwrite handler and a delete handler, with the
                    // remaining arguments left at their defaults.
                    saveSlot.Initialize(path, saveName, selectButtonLoca, OnSelect, OnDelete);
                    saveSlots.Add(saveSlot);
                    yield return 0;
                }
            }

            // Waits one extra frame so the layout, navigation and selection see every slot.
            yield return 0;
            RebuildLayout();
            CreateExplicitNavigation();
            SetFirstSelection();
        }


        public void OnSelectSave()
        {
            // An empty name is ignored; the save button is also disabled then.
            string fileName = newSaveNameInput.text;
            if (!string.IsNullOrEmpty(fileName))
            {
                SaveOrPopup(fileName);
            }
        }

        public void OnSelectNew()
        {
            // The dialog's entered text goes to SaveOrPopup unchanged, like a typed name.
            string placeHolder = "PLACEHOLDER";
            DialogPanel.Instance.ShowInputDialog(saveHeadingLoca,
                                                         newSaveTextLoca,
                                                         saveNewCancelLoca,
                                                         saveNewOkLoca,
                                                         (option, input) =>
                                                         {
                                                             if (option == DialogOption.Positive)
                                                             {
                                                                 SaveOrPopup(input);
                                                             }
                                                         }, true, placeHolder);
        }

        private void OnSelect(string path)
        {
            // Overwriting a listed slot uses its existing path directly, skipping SaveOrPopup's
            // path building and existence check, and confirms every time.
            DialogPanel.Instance.ShowDialog(DialogType.YesNo, saveHeadingLoca, saveOverrideDialogTextLoca, (option, inputValue) =>
            {
                if (option == DialogOption.Positive)
                {
                    SaveAs(path);
                }
            });
        }

        private void OnDelete(string path)
        {
            // After the delete, the list is rebuilt with the new-save slot allowed again, subject
            // to the limit.
            SaveLoadManager.Instance.Delete(path, () =>
            {
                ListSaves();
            });
        }

        public void SaveOrPopup(string name, System.Action<bool> callback = null)
        {
            // Full path = type-specific save directory + name + save appendix, so the same name
            // maps to different files for single- and multiplayer.
            string filePath;
            if (saveGameType == SaveGameType.Multiplayer)
            {
                filePath = Saving.FileAccess.FilenameToPath(Saving.FileAccess.Instance.GetMPSaveGamePath(), name, Gameplay.GameData.saveAppendix);
            }
            else
            {
                filePath = Saving.FileAccess.FilenameToPath(Saving.FileAccess.Instance.GetSaveGamePath(), name, Gameplay.GameData.saveAppendix);
            }
            // The existence check reports through a callback. A new file is saved directly, while
            // an existing one needs a positive answer; declining leaves the callback uninvoked.
            Saving.FileAccess.Instance.FileExists(filePath, (exists) =>
            {
                if (!exists)
                {
                    SaveAs(filePath, callback);
                }
                else
                {
                    DialogPanel.Instance.ShowDialog(DialogType.YesNo, saveHeadingLoca, saveOverrideDialogTextLoca, (option, inputValue) =>
                    {
                        if (option == DialogOption.Positive)
                        {
                            SaveAs(filePath, callback);
                        }
                    });
                }
            });
        }

        private void SaveAs(string path, System.Action<bool> additionalCallback = null)
        {
            SaveLoadManager.Instance.SaveAs(path, (success) =>
            {
                // Passing !success hides the new-save slot after a successful save and allows it
                // after a failure.
                ListSaves(!success);

                // Only a successful save gets a close handler, and both Ok and Positive hide all
                // content; the failure dialog gets null, so closing it does nothing further.
                System.Action<DialogOption, string> finishedCallback = success
                ? (option, input) =>
                {
                    if (option == DialogOption.Ok)
                    {
                        SaveLoadManager.Instance.HideAllContent();
                    }else if(option == DialogOption.Positive)
                    {
                        SaveLoadManager.Instance.HideAllContent();

                    }
                }
                : null;

                if (success)
                {
                    // The caller's callback runs before the inspector event, and both run before
                    // the result popup is shown.
                    additionalCallback?.Invoke(true);
                    onSaveSuccess?.Invoke();
                }
                else
                {
                    additionalCallback?.Invoke(false);
                    onSaveFail?.Invoke();
                }

                // Popup
                DialogPanel.Instance.ShowDialog(DialogType.Ok,
                                                        saveHeadingLoca,
                                                        success ? saveSuccessLoca : saveFailLoca,
                                                        finishedCallback, true);
            });
        }


        private void UpdateSaveButtonState(string value)
        {
            // Driven by the input's value-changed event registered in Start.
            newSaveButton.interactable = !string.IsNullOrEmpty(value);
        }

        private void SetFirstSelection()
        {
            // Only when UiManager reports this panel as the last panel does it take focus;
            // otherwise it just records the close button as this panel's selection.
            if (UiManager.IsLastPanel(gameObject))
            {
                // Priority order: the new-save button if active in the hierarchy, else the first
                // slot, else the close button.
                GameObject firstSelected = newSaveSlot.SelectButton.gameObject.activeInHierarchy
                    ? newSaveSlot.SelectButton.gameObject
                    : (saveSlots.Count > 0 ? saveSlots[0].SelectButton.gameObject : closeButton.gameObject);

                SelectionManager.Selection = firstSelected;
                UiManager.SetLastPanelSelection(firstSelected);
            }
            else
            {
                UiManager.SetPanelSelection(gameObject, closeButton.gameObject);
            }
        }

        // >>>>>>>>>> Navigation
        private void CreateExplicitNavigation()
        {
            int slotCount = saveSlots.Count;

            // Row 0 holds the name input and the new-save button (even when hidden), then one row
            // per slot, with the close button last; e.g. 2 slots give 4 groups, rows 1–2 mapping
            // to saveSlots[0] and [1].
            SelectableGroup[] selectableGroups = new SelectableGroup[slotCount + 2];
            selectableGroups[0] = new SelectableGroup(new UnityEngine.UI.Selectable[2] { newSaveNameInput, newSaveSlot.SelectButton });
            for (int i = 1; i < slotCount + 1; i++)
            {
                selectableGroups[i] = new SelectableGroup(new List<UnityEngine.UI.Selectable>() { saveSlots[i - 1].DeleteButton, saveSlots[i - 1].SelectButton });
            }

            selectableGroups[selectableGroups.Length - 1] = new SelectableGroup(closeButton);

            // Generate
            NavigationCreator.GenerateVerticalNavigationValidated(ref selectableGroups);
        }
        // <<<<<<<<<< Navigation
    }
}
