using TerraScape.Save;
using TerraScape.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.UI;
using UnityEngine.UI;
using static TerraScape.Host.Scenes;
using SaveSlot = TerraScape.Save.SaveSlot;

namespace TerraScape.Host
{
    /// <summary>The main menu's saved games and settings: the Continue button with the load panel, the Settings button with the settings panel.</summary>
    public static partial class MainMenuScene
    {
        /// <summary>
        /// Continue opens the load panel of the save manager, whose slots (one for each saved game) load and start the game;
        /// Settings opens the settings panel, whose Apply keeps the changed settings and whose Cancel drops them.
        /// </summary>
        private static void CreateSaveAndSettings(GameObject canvas, GameObject menu, MainMenu mainMenu)
        {
            Child<Button>(menu, "Continue").onClick.AddListener(mainMenu.SelectContinue);

            Object.FindObjectOfType<EventSystem>().gameObject.AddComponent<InputSystemUIInputModule>();
            SettingsPanel settings = Get<SettingsPanel>(mainMenu, "settingsPanel");
            Set(settings, "entitiesSettings", new TerraScape.Configs.Entities { amountSettings = Configurations().entities.amountSettings });
            Child<Button>(menu, "Settings").onClick.AddListener(() => settings.DoTweenActivateContent(true));
            RectTransform content = Get<RectTransform>(settings, "content");
            Child<Button>(content.gameObject, "Apply").onClick.AddListener(mainMenu.SelectApply);
            Button cancel = Child<Button>(content.gameObject, "Cancel");
            cancel.onClick.AddListener(settings.CancelAndClose);
            GameScene.BackButton(settings, cancel);
            Set(settings, "selectionType", PanelSelectionType.SearchAndSelectFirst);
            BuildSettingsLists(settings);
        }

        /// <summary>The main menu's one save manager, with its load and save panels; the multiplayer host panel loads its saved games through it.</summary>
        private static SaveLoadManager CreateSaveLoadManager(GameObject canvas)
        {
            GameObject managerObject = new GameObject("SaveLoadManager", typeof(RectTransform));
            managerObject.transform.SetParent(canvas.transform);
            managerObject.SetActive(false);
            SaveLoadManager manager = managerObject.AddComponent<SaveLoadManager>();
            Set(manager, "deactivateContentAtStart", true);
            Set(manager, "loadPanel", CreateLoadPanel(canvas.transform));
            Set(manager, "savePanel", CreateSavePanel(canvas.transform));
            managerObject.SetActive(true);
            return manager;
        }

        /// <summary>The load panel: its slots stand in a container in its content, each slot's button loads its game, the close button hides the panel.</summary>
        public static LoadPanel CreateLoadPanel(Transform parent)
        {
            GameObject panelObject = new GameObject("LoadPanel", typeof(RectTransform));
            panelObject.transform.SetParent(parent, false);
            panelObject.SetActive(false);
            LoadPanel panel = panelObject.AddComponent<LoadPanel>();
            RectTransform content = Rect(panelObject, "content");
            Set(panel, "content", content);
            Set(panel, "deactivateContentAtStart", true);
            Set(panel, "saveSlotsContainer", Rect(content.gameObject, "saveSlotsContainer"));
            Set(panel, "saveSlotPrefab", SaveSlotPrefab());
            Button close = Child<Button>(content.gameObject, "closeButton");
            Set(panel, "closeButton", close);
            PersistentCall.Add(close, panel, nameof(LoadPanel.Hide));
            // a chosen save closes the panel (a multiplayer save goes on to the host panel)
            PersistentCall.Add(panel, "onLoad", panel, nameof(LoadPanel.Hide));
            GameScene.BackButton(panel, close);
            Set(panel, "selectionType", PanelSelectionType.SearchAndSelectFirst);
            panelObject.SetActive(true);
            return panel;
        }

        /// <summary>The save panel: a name field with a Save button next to it that saves under the name, a slot for each saved game that saves over it, a close button.</summary>
        public static SavePanel CreateSavePanel(Transform parent)
        {
            GameObject panelObject = new GameObject("SavePanel", typeof(RectTransform));
            panelObject.transform.SetParent(parent, false);
            panelObject.SetActive(false);
            SavePanel panel = panelObject.AddComponent<SavePanel>();
            RectTransform content = Rect(panelObject, "content");
            Set(panel, "content", content);
            Set(panel, "deactivateContentAtStart", true);
            Set(panel, "saveSlotsContainer", Rect(content.gameObject, "saveSlotsContainer"));
            Set(panel, "saveSlotPrefab", SaveSlotPrefab());
            Set(panel, "newSaveNameInput", Child<TMPro.InputFieldExtended>(content.gameObject, "newSaveNameInput"));
            TMPro.InputFieldExtended nameInput = Get<TMPro.InputFieldExtended>(panel, "newSaveNameInput");
            SceneGlue.SteamKeyboard(nameInput);
            // the field's text shows the save name (its default name is localised)
            nameInput.textComponent = Child<TMPro.TextMeshProUGUI>(nameInput.gameObject, "newSaveNameText");
            Button save = Child<Button>(content.gameObject, "newSaveButton");
            Set(panel, "newSaveButton", save);
            PersistentCall.Add(save, panel, nameof(SavePanel.OnSelectSave));
            SaveSlot newSaveSlot = Child<SaveSlot>(content.gameObject, "newSaveSlot");
            Set(newSaveSlot, "selectButton", save);
            Set(newSaveSlot, "medals", new GameObject[0]);
            Set(panel, "newSaveSlot", newSaveSlot);
            Button close = Child<Button>(content.gameObject, "closeButton");
            Set(panel, "closeButton", close);
            PersistentCall.Add(close, panel, nameof(SavePanel.Hide));
            GameScene.BackButton(panel, close);
            Set(panel, "selectionType", PanelSelectionType.SearchAndSelectFirst);
            panelObject.SetActive(true);
            return panel;
        }

        private static RectTransform Rect(GameObject parent, string name)
        {
            GameObject child = new GameObject(name, typeof(RectTransform));
            child.transform.SetParent(parent.transform, false);
            return (RectTransform)child.transform;
        }

        /// <summary>A save slot: the slot itself is the button that selects its game, a child button deletes it; three medals.</summary>
        public static SaveSlot SaveSlotPrefab()
        {
            GameObject slotObject = EngineLoop.CreatePrefab("SaveSlot", typeof(RectTransform), typeof(Button), typeof(SaveSlot));
            SaveSlot slot = slotObject.GetComponent<SaveSlot>();
            Button select = slotObject.GetComponent<Button>();
            Button madeUp = Get<Button>(slot, "selectButton");
            if (madeUp != null && madeUp != select)
            {
                Object.DestroyImmediate(madeUp.gameObject);
            }
            Set(slot, "selectButton", select);
            PersistentCall.Add(select, slot, nameof(SaveSlot.OnSelect));
            PersistentCall.Add(Get<Button>(slot, "deleteButton"), slot, nameof(SaveSlot.OnDelete));
            GameObject[] medals = new GameObject[3];
            for (int i = 0; i < medals.Length; i++)
            {
                medals[i] = new GameObject("Medal" + (i + 1), typeof(RectTransform));
                medals[i].transform.SetParent(slotObject.transform, false);
            }
            Set(slot, "medals", medals);
            return slot;
        }
    }
}
