/*
 * Asks for a map name and saves the map through the onSave callback supplied in Initialize. Before
 * saving, it checks asynchronously whether a file already exists at the path built from the
 * folder, the name and the save suffix. An existing file must be confirmed for overwrite first.
 * After any save attempt a success or failure dialog is shown, and dismissing it closes the panel.
 */
using System;
using TerraScape.Gameplay;
using TerraScape.Saving;
using TerraScape.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.Map.Editor
{
    public class SaveMapPanel : Panel
    {
        [SerializeField] string saveDialogHeadingLoca = "ui_save";
        [SerializeField] string saveSuccessDialogTextLoca = "ui_save_success";
        [SerializeField] string saveFailDialogTextLoca = "ui_save_fail";
        [SerializeField] string saveInvalidDialogTextLoca = "ui_save_invalid";
        [SerializeField] string saveOverrideDialogTextLoca = "ui_save_override";

        [SerializeField] TMP_InputField nameInput;
        [SerializeField] Button saveButton;

        protected string directoryPath = MapData.projectDirectoryPath;

        DialogPanel dialogPanel;
        protected string saveAppendix = MapData.saveAppendix;

        public Action<string, Action<bool>> onSave;

        public void ActivateContent(bool activate)
        {
            base.ActivateContent(activate, null, true);

            // Keyboard actions stay disabled while the panel is open, so typing a name does not
            // trigger other key bindings.
            Settings.CurrentSettings.keyboardActionsDisabled = activate;
        }

        public void Initialize(DialogPanel dialogPanel, Action<string, Action<bool>> onSave = null)
        {
            this.onSave = onSave;
            this.dialogPanel = dialogPanel;
            // From here on, the save button is enabled only while the name field holds text.
            nameInput.onValueChanged.AddListener(CheckInputField);
        }

        public void SetNameInputField(string input)
        {
            nameInput.text = input;
        }

        void CheckInputField(string input)
        {
            // Turning off the Button component stops it from reacting to clicks while the name is
            // empty.
            saveButton.enabled = !(string.IsNullOrEmpty(input));
        }

        /// <summary>
        /// onSave receives the bare name typed by the user, not the full path. The path is built
        /// only for the existence check.
        /// </summary>
        public void SelectSave()
        {
            string fileName = nameInput.text;
            if (!string.IsNullOrEmpty(fileName))
            {
                string path = FileAccess.FilenameToPath(directoryPath, fileName, saveAppendix);
                FileAccess.Instance.FileExists(path, (exists) =>
                {
                    if (!exists)
                    {
                        onSave?.Invoke(fileName, (success) =>
                        {
                            // The panel closes when the result dialog is dismissed, whether the
                            // save succeeded or failed.
                            dialogPanel.ShowDialog(DialogType.Ok, saveDialogHeadingLoca, success ? saveSuccessDialogTextLoca : saveFailDialogTextLoca, (option, inputValue) =>
                            {
                                ActivateContent(false);
                            });
                        });
                    }
                    else
                    {
                        // Answering no to the overwrite question does nothing, so the panel stays
                        // open with the name still entered.
                        dialogPanel.ShowDialog(DialogType.YesNo, saveDialogHeadingLoca, saveOverrideDialogTextLoca, (option, inputValue) =>
                        {
                            if (option == DialogOption.Positive)
                            {
                                onSave?.Invoke(fileName, (success) =>
                                {
                                    dialogPanel.ShowDialog(DialogType.Ok, saveDialogHeadingLoca, success ? saveSuccessDialogTextLoca : saveFailDialogTextLoca, (resultOption, resultInputValue) =>
                                    {
                                        ActivateContent(false);
                                    });
                                });
                            }
                        });
                    }
                });
            }
            else
            {
                // This path is taken when SelectSave is called with an empty name, for example
                // when not triggered by the disabled button.
                dialogPanel.ShowDialog(DialogType.Ok, saveDialogHeadingLoca, saveInvalidDialogTextLoca);
            }
        }
    }
}
