/*
 * Shows the map files found in the project map folder as save slots, each of which can be loaded
 * or deleted. Opening the panel rebuilds the list, runs the onOpen callback and blocks keyboard
 * actions until the panel closes. Loading goes through the onLoad callback supplied in Initialize,
 * which reports success back so the panel can close or show a failure dialog. Deleting asks for
 * confirmation first and then lists the folder again.
 */
using System;
using System.Collections.Generic;
using TerraScape.Gameplay;
using TerraScape.Saving;
using TerraScape.UI;
using UnityEngine;

namespace TerraScape.Map.Editor
{
    public class LoadMapPanel : Panel
    {
        [SerializeField] SaveSlot saveSlotPrefab;
        [SerializeField] RectTransform saveSlotContent;

        [SerializeField] string deleteDialogHeadingLoca = "ui_delete";
        [SerializeField] string deleteDialogTextLoca = "ui_delete_question";

        [SerializeField] string loadDialogHeadingLoca = "ui_load";
        [SerializeField] string loadFailDialogTextLoca = "ui_load_fail";

        /// <summary>
        /// Slot objects created by the last ListSaves call. They are destroyed before each rebuild
        /// so entries never pile up.
        /// </summary>
        List<SaveSlot> saveSlots = new List<SaveSlot>();

        protected string directoryPath = MapData.projectDirectoryPath;

        // private stuff
        DialogPanel dialogPanel;
        protected string saveAppendix = MapData.saveAppendix;
        Action onOpen;

        // events
        public Action<string, Action<bool>> onLoad;

        /// <summary>
        /// Keyboard actions are disabled while the panel is open and enabled again when it closes.
        /// </summary>
        public void ActivateContent(bool activate)
        {
            base.ActivateContent(activate, null, true);

            if (activate)
            {
                ListSaves();
                // onOpen runs after the list is filled. In the map editor this is the
                // unsaved-changes prompt.
                onOpen?.Invoke();
            }

            Settings.CurrentSettings.keyboardActionsDisabled = activate;
        }

        /// <summary>
        /// Both callbacks are optional. Without onLoad, choosing a slot does nothing, not even
        /// close the panel.
        /// </summary>
        public void Initialize(DialogPanel dialogPanel, Action<string, Action<bool>> selectLoad = null, Action onOpen = null)
        {
            this.onLoad = selectLoad;
            this.onOpen = onOpen;
            this.dialogPanel = dialogPanel;
        }

        void ListSaves()
        {
            foreach (var slot in saveSlots)
            {
                Destroy(slot.gameObject);
            }
            saveSlots.Clear();

            // Reads only the top level of directoryPath, and every file name is tested against the
            // save suffix.
            string[] files = System.IO.Directory.GetFiles(directoryPath);
            foreach (string file in files)
            {
                if (file.EndsWith(saveAppendix))
                {
                    // The displayed name drops the folder and every occurrence of the suffix, plus
                    // one leading slash or backslash if one is left. The slot still receives the
                    // full path for loading and deleting.
                    string fileName = FileAccess.PathToFilename(file).Replace(saveAppendix, "");
                    if (fileName.StartsWith("/") || fileName.StartsWith("\\"))
                    {
                        fileName = fileName.Substring(1);
                    }

                    SaveSlot saveSlot = Instantiate(saveSlotPrefab, saveSlotContent);
                    saveSlot.Initialize(file, fileName, Load, Delete, true);

                    saveSlots.Add(saveSlot);
                }
            }

            RebuildLayoutAtEndOfFrame();
        }

        void Load(string path)
        {
            // The result callback closes the panel on success. On failure it shows an OK dialog
            // and leaves the panel open for another try.
            onLoad?.Invoke(path, (success) =>
            {
                if (success)
                {
                    ActivateContent(false);
                }
                else
                {
                    dialogPanel.ShowDialog(DialogType.Ok, loadDialogHeadingLoca, loadFailDialogTextLoca);
                }
            });
        }

        void Delete(string path)
        {
            // The file is deleted and the list rebuilt only when the dialog is confirmed.
            dialogPanel.ShowDialog(DialogType.YesNo, deleteDialogHeadingLoca, deleteDialogTextLoca, (dialogOption, inputValue) =>
            {
                if (dialogOption == DialogOption.Positive)
                {
                    FileAccess.Instance.Delete(path);
                    ListSaves();
                }
            });
        }
    }
}
