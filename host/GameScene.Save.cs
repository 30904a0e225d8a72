using TerraScape.Save;
using TerraScape.UI;
using UnityEngine;
using UnityEngine.UI;
using static TerraScape.Host.Scenes;

namespace TerraScape.Host
{
    /// <summary>The game's saving: the save manager's save and load panels, opened from the pause menu, and the pause menu's settings panel.</summary>
    public static partial class GameScene
    {
        /// <summary>
        /// The save manager (one of the game menu's objects) with its load panel and its save panel: a name field with a
        /// Save button next to it that saves under the name, a slot for each saved game that saves over it; the settings
        /// panel's Apply and Cancel.
        /// </summary>
        private static void CreateSaveAndLoad(Transform menu)
        {
            SaveLoadManager manager = menu.GetComponentInChildren<SaveLoadManager>(true);
            Set(manager, "loadPanel", MainMenuScene.CreateLoadPanel(menu));
            Set(manager, "savePanel", MainMenuScene.CreateSavePanel(menu));
            SettingsPanel settings = HiddenPanel<SettingsPanel>(menu);
            Set(settings, "entitiesSettings", new TerraScape.Configs.Entities { amountSettings = Configurations().entities.amountSettings });
            RectTransform content = Get<RectTransform>(settings, "content");
            PersistentCall.Add(Ui<Button>(content, "Apply"), settings, nameof(SettingsPanel.Apply));
            Button cancel = Ui<Button>(content, "Cancel");
            PersistentCall.Add(cancel, settings, nameof(SettingsPanel.CancelAndClose));
            BackButton(settings, cancel);
            Set(settings, "selectionType", PanelSelectionType.SearchAndSelectFirst);
            MainMenuScene.BuildSettingsLists(settings);
            Set(menu.GetComponentInChildren<EscMenuPanel>(true), "settingsPanel", settings);
        }
    }
}
