using System;
using System.IO;
using TerraScape.Challenges;
using TerraScape.Challenges.Editor;
using TerraScape.Gameplay;
using TerraScape.Map;
using TerraScape.Map.Editor;
using TerraScape.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.UI;
using UnityEngine.UI;
using static TerraScape.Host.Scenes;

namespace TerraScape.Host
{
    /// <summary>
    /// The editor scene: the "Hex Grid" with its editor, the camera rig and input of the game scene, the map editor's
    /// tool bar (a button per brush mode, the brush size and elevation sliders, the biome and feature toggles) with its
    /// generate, load and save panels, and the challenge editor with a number field per building, special card and
    /// ranking, and its own generate, load and save panels.
    /// </summary>
    public static partial class GameScene
    {
        public const string MapEditorScene = "MapEditor";

        public static void BuildMapEditor()
        {
            BuildCommon();
            CreateProjectFolders();
            UnityEngine.Object.FindObjectOfType<EventSystem>().gameObject.AddComponent<InputSystemUIInputModule>();

            HexGrid hexGrid = CreateHexGrid();
            CreateCameraRig(hexGrid);
            CreateInput();

            GameObject canvas = CreateCanvas();
            DialogPanel dialogPanel = canvas.GetComponentInChildren<DialogPanel>(true);
            HexMapEditorUi mapEditorUi = CreateMapEditorUi(canvas.transform, hexGrid, dialogPanel);
            ChallengeMapEditorUi challengeEditorUi = CreateChallengeEditorUi(canvas.transform, dialogPanel);

            foreach (Panel panel in canvas.GetComponentsInChildren<Panel>(true))
            {
                if (!(panel is OverlayPanel))
                {
                    Set(panel, "deactivateContentAtStart", true);
                }
            }

            CreateGameManager();
            GameManager.onInitializationComplete += InitializeEditors;

            void InitializeEditors(GameManager manager)
            {
                GameManager.onInitializationComplete -= InitializeEditors;
                mapEditorUi.Initialize();
                challengeEditorUi.Initialize();
            }
        }

        /// <summary>
        /// The project's folders of edited maps and challenges: Unity resolves their project-relative paths against
        /// the project folder, which here is the data folder.
        /// </summary>
        private static void CreateProjectFolders()
        {
            string project = Application.persistentDataPath;
            MapData.projectDirectoryPath = Path.Combine(project, "Assets/ScriptableObjects/Maps/").Replace('\\', '/');
            ChallengeData.projectDirectoryPath = Path.Combine(project, "Assets/ScriptableObjects/Challenges/").Replace('\\', '/');
            Directory.CreateDirectory(MapData.projectDirectoryPath);
            Directory.CreateDirectory(ChallengeData.projectDirectoryPath);
        }

        private static HexMapEditorUi CreateMapEditorUi(Transform canvas, HexGrid hexGrid, DialogPanel dialogPanel)
        {
            GameObject editorObject = new GameObject("HexMapEditorUi", typeof(RectTransform));
            editorObject.transform.SetParent(canvas, false);
            editorObject.SetActive(false);
            HexMapEditorUi ui = editorObject.AddComponent<HexMapEditorUi>();
            Set(ui, "hexGrid", hexGrid);
            Set(ui, "dialogPanel", dialogPanel);
            Set(ui, "toggleButtonPrefab", EngineLoop.CreatePrefab("ToggleButton", typeof(RectTransform), typeof(Toggle), typeof(ToggleButton)).GetComponent<ToggleButton>());

            string[] modes = { "Elevation", "Biome", "Feature", "Special", "River", "Remove River", "Water", "Ghost", "Unghost" };
            for (int i = 0; i < modes.Length; i++)
            {
                int mode = (int)MapEditorMode.Elevation + i;
                Ui<Button>(editorObject.transform, modes[i]).onClick.AddListener(() => ui.SetMode(mode));
            }
            Slider brushSize = EditorSlider(editorObject.transform, "Brush Size", 0f, 4f);
            brushSize.onValueChanged.AddListener(ui.SetBrushSize);
            Slider elevation = EditorSlider(editorObject.transform, "Elevation Level", 0f, 6f);
            elevation.onValueChanged.AddListener(ui.SetElevation);
            Ui<Toggle>(editorObject.transform, "Lake").onValueChanged.AddListener(ui.OnWaterTypeChanged);

            GenerateMapPanel generatePanel = EditorPanel<GenerateMapPanel>(editorObject.transform, "New Map", nameof(GenerateMapPanel.ActivateContent),
                "customSeedInput", "mapSizeDropdown", "mapShapeDropdown", "landscapeDropdown", "xOffsetInput", "yOffsetInput", "elevationOffsetInput", "generateButton");
            PersistentCall.Add(Get<Button>(generatePanel, "generateButton"), generatePanel, nameof(GenerateMapPanel.SelectGenerate));
            Set(ui, "generateMapPanel", generatePanel);
            LoadMapPanel loadPanel = EditorPanel<LoadMapPanel>(editorObject.transform, "Load Map", nameof(LoadMapPanel.ActivateContent), "saveSlotContent");
            Set(loadPanel, "saveSlotPrefab", SaveSlotPrefab());
            Set(ui, "loadMapPanel", loadPanel);
            SaveMapPanel savePanel = EditorPanel<SaveMapPanel>(editorObject.transform, "Save Map", nameof(SaveMapPanel.ActivateContent), "nameInput", "saveButton");
            PersistentCall.Add(Get<Button>(savePanel, "saveButton"), savePanel, nameof(SaveMapPanel.SelectSave));
            Set(ui, "saveMapPanel", savePanel);

            editorObject.SetActive(true);
            return ui;
        }

        private static ChallengeMapEditorUi CreateChallengeEditorUi(Transform canvas, DialogPanel dialogPanel)
        {
            new GameObject("ChallengeMapEditor").AddComponent<ChallengeMapEditor>();
            GameObject editorObject = new GameObject("ChallengeMapEditorUi", typeof(RectTransform));
            editorObject.transform.SetParent(canvas, false);
            editorObject.SetActive(false);
            ChallengeMapEditorUi ui = editorObject.AddComponent<ChallengeMapEditorUi>();
            Set(ui, "dialogPanel", dialogPanel);
            Set(ui, "numInputButtonPrefab", NumInputButtonPrefab());

            GenerateChallengePanel generatePanel = EditorPanel<GenerateChallengePanel>(editorObject.transform, "New Challenge", nameof(GenerateChallengePanel.ActivateContent));
            MenuButton(Get<RectTransform>(generatePanel, "content"), "generateChallengeButton", generatePanel, nameof(GenerateChallengePanel.SelectGenerate));
            Set(ui, "generateChallengePanel", generatePanel);
            LoadChallengePanel loadPanel = EditorPanel<LoadChallengePanel>(editorObject.transform, "Load Challenge", nameof(LoadChallengePanel.ActivateContent), "saveSlotContent");
            Set(loadPanel, "saveSlotPrefab", SaveSlotPrefab());
            Set(ui, "loadChallengePanel", loadPanel);
            SaveChallengePanel savePanel = EditorPanel<SaveChallengePanel>(editorObject.transform, "Save Challenge", nameof(SaveChallengePanel.ActivateContent), "nameInput", "saveButton");
            PersistentCall.Add(Get<Button>(savePanel, "saveButton"), savePanel, nameof(SaveChallengePanel.SelectSave));
            Set(ui, "saveChallengePanel", savePanel);

            editorObject.SetActive(true);
            return ui;
        }

        /// <summary>A panel with its content holding the named controls, and the tool bar's button that opens it (its ActivateContent(true)).</summary>
        private static T EditorPanel<T>(Transform parent, string openButton, string activate, params string[] controls) where T : Panel
        {
            T panel = Ui<T>(parent, typeof(T).Name);
            RectTransform content = Ui<RectTransform>(panel.transform, "Content");
            Set(panel, "content", content);
            foreach (string control in controls)
            {
                Type type = null;
                for (Type owner = typeof(T); type == null && owner != null; owner = owner.BaseType)
                {
                    type = owner.GetField(control, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.DeclaredOnly)?.FieldType;
                }
                Set(panel, control, Ui<Component>(content, control, type));
            }
            System.Reflection.MethodInfo open = typeof(T).GetMethod(activate, new[] { typeof(bool) });
            Ui<Button>(parent, openButton).onClick.AddListener(() => open.Invoke(panel, new object[] { true }));
            return panel;
        }

        private static Slider EditorSlider(Transform parent, string name, float min, float max)
        {
            Slider slider = Ui<Slider>(parent, name);
            slider.minValue = min;
            slider.maxValue = max;
            slider.wholeNumbers = true;
            return slider;
        }

        /// <summary>A saved file's slot: a click on its label loads the file, its delete button deletes it.</summary>
        private static TerraScape.UI.SaveSlot SaveSlotPrefab()
        {
            GameObject prefab = EngineLoop.CreatePrefab("SaveSlot", typeof(RectTransform), typeof(Button), typeof(TerraScape.UI.SaveSlot));
            TerraScape.UI.SaveSlot slot = prefab.GetComponent<TerraScape.UI.SaveSlot>();
            Set(slot, "textLabel", Ui<TextMeshProUGUI>(prefab.transform, "textLabel"));
            PersistentCall.Add(prefab.GetComponent<Button>(), slot, nameof(TerraScape.UI.SaveSlot.SelectLoad));
            MenuButton(prefab.transform, "Delete", slot, nameof(TerraScape.UI.SaveSlot.SelectDelete));
            return slot;
        }

        /// <summary>A number field with its label: a click on the label focuses the field.</summary>
        private static NumInputButton NumInputButtonPrefab()
        {
            GameObject prefab = EngineLoop.CreatePrefab("NumInputButton", typeof(RectTransform), typeof(TMP_InputField), typeof(NumInputButton));
            NumInputButton button = prefab.GetComponent<NumInputButton>();
            if (button.input != null && button.input.gameObject != prefab)
            {
                UnityEngine.Object.DestroyImmediate(button.input.gameObject);
            }
            button.input = prefab.GetComponent<TMP_InputField>();
            return button;
        }
    }
}
