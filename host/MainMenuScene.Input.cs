using System.Collections.Generic;
using System.Linq;
using TerraScape.Gameplay;
using TerraScape.UI;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using static TerraScape.Host.Scenes;
using PlayerInput = TerraScape.Gameplay.PlayerInput;

namespace TerraScape.Host
{
    /// <summary>The main menu's input (Unity's PlayerInput on the game's actions with the menu's SimplePlayerInput) and the settings' keybind and quality lists.</summary>
    public static partial class MainMenuScene
    {
        /// <summary>
        /// The main menu object's PlayerInput, the helper holding the action references that SimplePlayerInput reads, SimplePlayerInput,
        /// which loads the saved keybinds, and the gamepad's cursor (kept from scene to scene), which the left stick moves.
        /// </summary>
        private static void BuildInput(GameObject menu)
        {
            UnityEngine.InputSystem.PlayerInput unityInput = menu.AddComponent<UnityEngine.InputSystem.PlayerInput>();
            unityInput.actions = InputSystem.actions;
            unityInput.defaultControlScheme = PlayerInput.KeyboardMouseScheme;
            InputActionReferencehelper helper = menu.AddComponent<InputActionReferencehelper>();
            Set(helper, "mousePositionReference", InputActionReference.Create(InputSystem.actions.FindAction("Player/MousePosition", true)));
            Set(helper, "scroll", InputActionReference.Create(InputSystem.actions.FindAction("Player/CameraZoom", true)));
            Set(helper, "cameraMove", InputActionReference.Create(InputSystem.actions.FindAction("Player/CameraMove", true)));
            menu.AddComponent<SimplePlayerInput>();
            // the game's input (the Back key closes the panel on top) with the gamepad's selection, which the menu's panels register with
            PlayerInput playerInput = menu.AddComponent<PlayerInput>();
            Set(playerInput, "previousTabActionReference", InputActionReference.Create(InputSystem.actions.FindAction("UI/PreviousTab", true)));
            Set(playerInput, "nextTabActionReference", InputActionReference.Create(InputSystem.actions.FindAction("UI/NextTab", true)));
            Child<UiManager>(menu, "UiManager");
            SelectionManager selection = GameScene.Unfilled<SelectionManager>(Rect(menu, "SelectionManager").gameObject);
            Set(selection, "unityPlayerInput", unityInput);
            Set(selection, "playerInput", playerInput);
            Set(selection, "defaultNavigationReference", InputActionReference.Create(InputSystem.actions.FindAction("UI/Navigate", true)));
            Set(selection, "defaultSubmitReference", InputActionReference.Create(InputSystem.actions.FindAction("UI/Submit", true)));
            if (GamepadCursor.Instance == null)
            {
                GameObject cursorCanvas = new GameObject("GamepadCursor", typeof(RectTransform));
                cursorCanvas.SetActive(false);
                GamepadCursor cursor = cursorCanvas.AddComponent<GamepadCursor>();
                Set(cursor, "isActive", true);
                Set(cursor, "playerInput", unityInput);
                Set(cursor, "mouseMovement", InputActionReference.Create(InputSystem.actions.FindAction("Player/MouseMovement", true)));
                Set(cursor, "canvas", cursorCanvas.AddComponent<Canvas>());
                Set(cursor, "canvasRectTransform", cursorCanvas.transform);
                Image image = Child<Image>(cursorCanvas, "Cursor");
                Set(cursor, "cursorTransform", image.rectTransform);
                Set(cursor, "cursorImage", image);
                cursorCanvas.SetActive(true);
            }
        }

        /// <summary>
        /// The menu's buttons one under the other, which the d-pad and the arrow keys move through; the menu is the gamepad's first panel,
        /// which selects its first button.
        /// </summary>
        private static void BuildMenuSelection(GameObject menu)
        {
            string[] column = { "Continue", "Free Game", "Challenges", "Weekly Challenge", "Multiplayer", "Quests", "Settings", "Debug Options", "Quit" };
            UnityEngine.UI.Selectable[] buttons = column.Select(name => menu.transform.Find(name).GetComponent<UnityEngine.UI.Selectable>()).ToArray();
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].transform.localPosition = new Vector3(-400f, -50f * i, 0f);
            }
            // the player's profile above them
            menu.transform.Find("PlayerProfileMenuItem").localPosition = new Vector3(-400f, 100f, 0f);
            Panel panel = GameScene.Unfilled<Panel>(menu);
            Set(panel, "content", menu.transform);
            Set(panel, "registerAsActive", true);
            Set(panel, "selectionType", PanelSelectionType.SelectFirstActiveAndInteractable);
            Set(panel, "firstSelectables", buttons);
        }

        /// <summary>
        /// The settings panel's lists: the entity quality levels of the configuration, and the keybind list (a keyboard container
        /// with a row for each keyboard binding, a click on a row rebinds it; a gamepad container with a row for each gamepad binding),
        /// which saves the keybinds when the settings close, in a scroll view that the gamepad scrolls. The content is closed until the settings open.
        /// </summary>
        public static void BuildSettingsLists(SettingsPanel settings)
        {
            // the panel's own copy of the entity settings (serialized in the scene), with the quality levels of the configuration
            Set(settings, "entitiesSettings", new TerraScape.Configs.Entities { amountSettings = Configurations().entities.amountSettings });
            RectTransform content = Get<RectTransform>(settings, "content");
            content.gameObject.SetActive(false);
            ScrollRect scroll = Child<ScrollRect>(content.gameObject, "KeybindScroll");
            KeybindManager keybinds = Child<KeybindManager>(scroll.gameObject, "Keybinds");
            Set(keybinds, "actions", InputSystem.actions);
            Set(keybinds, "keyboardContainer", KeybindRows(keybinds.gameObject, "Keyboard", "<Keyboard>/"));
            Set(keybinds, "gamepadContainer", KeybindRows(keybinds.gameObject, "Gamepad", "<Gamepad>/"));
            Set(keybinds, "scrollRect", scroll);
            scroll.content = (RectTransform)keybinds.transform;
            scroll.content.sizeDelta = new Vector2(0f, 40f * keybinds.GetComponentsInChildren<RebindActionUI>(true).Length);
            scroll.horizontal = false;
            Set(scroll.gameObject.AddComponent<GamepadScrollHelper>(), "scrollRect", scroll);
            // a row for each setting (its toggle, slider or field and its reset button side by side), the rows one under the other, then Apply and Cancel; the keybinds at the right
            scroll.transform.localPosition = new Vector3(400f, 0f, 0f);
            Vector3 place = new Vector3(0f, 50f, 0f);
            string row = null;
            foreach (UnityEngine.UI.Selectable control in content.GetComponentsInChildren<UnityEngine.UI.Selectable>(true).Where(c => c.transform.parent == content))
            {
                string setting = System.Text.RegularExpressions.Regex.Replace(control.name, "(Toggle|Slider|Input|Dropdown|ResetButton)$", string.Empty);
                place = setting == row ? place + new Vector3(150f, 0f, 0f) : new Vector3(-300f, place.y - 50f, 0f);
                control.transform.localPosition = place;
                row = setting;
            }
        }

        /// <summary>A container with a row for each binding on the device: the row "Rebind ACTION[ PART]" holds its key in the text "ACTION[ PART]".</summary>
        private static GameObject KeybindRows(GameObject parent, string name, string device)
        {
            GameObject container = new GameObject(name, typeof(RectTransform), typeof(VerticalLayoutGroup));
            container.transform.SetParent(parent.transform, false);
            container.SetActive(false);
            HashSet<string> names = new HashSet<string>();
            foreach (InputActionMap map in InputSystem.actions.actionMaps)
            {
                foreach (InputAction action in map.actions)
                {
                    foreach (InputBinding binding in action.bindings)
                    {
                        if (binding.path == null || !binding.path.StartsWith(device))
                        {
                            continue;
                        }
                        string label = action.name + (binding.isPartOfComposite ? " " + binding.name : string.Empty);
                        for (int i = 2; !names.Add(label); i++)
                        {
                            label = label.Split('#')[0] + "#" + i;
                        }
                        Button row = Child<Button>(container, "Rebind " + label);
                        RebindActionUI rebind = row.gameObject.AddComponent<RebindActionUI>();
                        Set(rebind, "m_Action", InputActionReference.Create(action));
                        Set(rebind, "m_BindingId", binding.id.ToString());
                        Set(rebind, "m_BindingText", Child<TMPro.TextMeshProUGUI>(row.gameObject, label));
                        Set(rebind, "m_ActionImage", Child<Image>(row.gameObject, "icon"));
                        PersistentCall.Add(row, rebind, nameof(RebindActionUI.StartInteractiveRebind));
                    }
                }
            }
            return container;
        }
    }
}
