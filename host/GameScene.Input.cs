using System.Linq;
using TerraScape.Gameplay;
using TerraScape.UI;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using static TerraScape.Host.Scenes;

namespace TerraScape.Host
{
    /// <summary>The game's input prompts and the gamepad's navigation of the pause menu.</summary>
    public static partial class GameScene
    {
        /// <summary>
        /// The selection manager's navigation on the UI's actions; the pause menu's buttons one under the other, each smaller than the step between them, navigated by the
        /// gamepad, with the prompt of its Back key; the hand's prompt of the rotation's button while the gamepad is in use;
        /// the prompt bar of the keys for the keyboard and for the gamepad.
        /// </summary>
        private static void CreateInputPrompts(Transform menu)
        {
            SelectionManager selection = menu.GetComponentInChildren<SelectionManager>(true);
            Set(selection, "defaultNavigationReference", Reference("UI/Navigate"));
            Set(selection, "defaultSubmitReference", Reference("UI/Submit"));
            Set(selection, "radialNavigationReference", Reference("Player/RadialNavigation"));

            EscMenuPanel escMenu = menu.GetComponentInChildren<EscMenuPanel>(true);
            Set(escMenu, "selectionType", PanelSelectionType.SearchAndSelectFirst);
            Set(escMenu, "registerAsActive", true);
            RectTransform content = Get<RectTransform>(escMenu, "content");
            Button[] buttons = content.GetComponentsInChildren<Button>(true);
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].transform.localPosition = new Vector3(0f, -50f * i, 0f);
                ((RectTransform)buttons[i].transform).sizeDelta = new Vector2(200f, 40f);
            }
            RestrictedAutoNavigation navigation = Unfilled<RestrictedAutoNavigation>(content.gameObject);
            Set(navigation, "staticSelectables", buttons.Cast<UnityEngine.UI.Selectable>().ToArray());
            BackButton(escMenu, buttons[0]);
            Prompt(content, "BackPrompt", "Player/Back", true).SetActive(true);

            // the hand is the gamepad's first panel: its shoulder buttons cycle its cards, the south button chooses one, whose preview
            // the building preview panel keeps (the slower camera, a moment before the south button places it, Back cancels it)
            BuildingsPanel hand = menu.GetComponentInChildren<BuildingsPanel>(true);
            CardCycling(hand);
            Set(hand, "firstSelected", hand.gameObject);
            BuildingPreviewPanel preview = HiddenPanel<BuildingPreviewPanel>(menu);
            Set(preview, "registerAsActive", true);
            Set(preview, "placeActionReference", Reference("Player/Build"));
            FirstSelected(preview, Get<RectTransform>(preview, "content").gameObject);
            GameObject rotatePrompt = Prompt(hand.transform, "RotatePrompt", "Player/PreviewRotate", true);
            InputOverlayCondition gamepad = new InputOverlayCondition();
            Set(gamepad, "condition", InputOverlayCondition.InputOverlayConditionType.SelectionModeGamepad);
            Set(rotatePrompt.GetComponent<InputOverlayElement>(), "conditions", new[] { gamepad });
            rotatePrompt.SetActive(true);

            GameObject bar = new GameObject("InputOverlayPanel", typeof(RectTransform));
            bar.transform.SetParent(menu, false);
            bar.SetActive(false);
            InputOverlayPanel overlay = bar.AddComponent<InputOverlayPanel>();
            GameObject container = new GameObject("Prompts", typeof(RectTransform));
            container.transform.SetParent(bar.transform, false);
            Set(overlay, "container", container.transform);
            GameObject prefab = EngineLoop.CreatePrefab("InputOverlayElement", typeof(RectTransform));
            Prompt(prefab.transform, null, null, false);
            Set(overlay, "elementPrefab", prefab);
            System.Type groupType = typeof(InputOverlayPanel).GetNestedType("InputActionGroup", System.Reflection.BindingFlags.NonPublic);
            System.Array groups = System.Array.CreateInstance(groupType, 2);
            groups.SetValue(PromptGroup(groupType, SelectionMode.None, "UI/Cancel", "Player/ToggleDeckSelection", "Player/PreviewRotate"), 0);
            groups.SetValue(PromptGroup(groupType, SelectionMode.Gamepad, "Player/Build", "Player/Deselect", "Player/PreviewRotate", "Player/ToggleDeckSelection"), 1);
            Set(overlay, "actionGroups", groups);
            bar.SetActive(true);
        }

        /// <summary>An input prompt: the icon of the action's key for the current device, in its content.</summary>
        private static GameObject Prompt(Transform parent, string name, string action, bool selfUpdate)
        {
            GameObject prompt = parent.gameObject;
            if (name != null)
            {
                prompt = new GameObject(name, typeof(RectTransform));
                prompt.transform.SetParent(parent, false);
                prompt.SetActive(false);
            }
            InputOverlayElement element = prompt.AddComponent<InputOverlayElement>();
            GameObject content = new GameObject("content", typeof(RectTransform));
            content.transform.SetParent(prompt.transform, false);
            Set(element, "content", content);
            Set(element, "image", content.AddComponent<Image>());
            Set(element, "holdSlider", null);
            Set(element, "conditions", new InputOverlayCondition[0]);
            Set(element, "selfUpdate", selfUpdate);
            if (action != null)
            {
                Set(element, "inputActionReference", Reference(action));
            }
            return prompt;
        }

        /// <summary>A panel that the gamepad selects in and that its Back key (Escape, the east button) closes as the button does.</summary>
        internal static void BackButton(Panel panel, Button button)
        {
            Set(panel, "registerAsActive", true);
            Set(panel, "backActionType", BackActionType.ButtonEvents);
            Set(panel, "cancelButton", button);
        }

        /// <summary>A panel that the gamepad selects in and that its Back key (Escape, the east button), and a panel that closes it as it opens, close through the method.</summary>
        internal static void BackEvent(Panel panel, UnityEngine.Events.UnityAction close)
        {
            Set(panel, "registerAsActive", true);
            Set(panel, "backActionType", BackActionType.UnityEvent);
            UnityEngine.Events.UnityEvent back = new UnityEngine.Events.UnityEvent();
            back.AddListener(close);
            Set(panel, "backEvent", back);
        }

        /// <summary>A panel of cards that the gamepad selects in, its shoulder buttons cycling the cards.</summary>
        private static void CardCycling(Panel panel)
        {
            Set(panel, "registerAsActive", true);
            Set(panel, "previousCardAction", Reference("Player/PreviousCard"));
            Set(panel, "nextCardAction", Reference("Player/NextCard"));
        }

        /// <summary>The prompt bar's keys in a selection mode (the keyboard's, the gamepad's).</summary>
        private static object PromptGroup(System.Type type, SelectionMode mode, params string[] actions)
        {
            object group = System.Activator.CreateInstance(type);
            Set(group, "selectionMode", mode);
            Set(group, "actions", actions.Select(Reference).ToArray());
            return group;
        }
    }
}
