/*
 * Drives the keybinding menu. It switches between the keyboard and gamepad binding panels as the
 * active control scheme changes. It also swaps a binding's text for an icon when one exists for
 * its control path, and rebroadcasts each binding change through a static event. While enabled it
 * listens to PlayerInput.onControlsChanged. On disable it writes the current binding overrides to
 * the settings as JSON.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;
using TerraScape.UI;
using TerraScape.Utilities;
using UnityEngine.UI;

namespace TerraScape.Gameplay
{
    public class KeybindManager : MonoBehaviour
    {
        [SerializeField]
        private GameObject keyboardContainer;

        [SerializeField]
        private GameObject gamepadContainer;

        [SerializeField] 
        private InputActionAsset actions;

        [SerializeField]
        private ScrollRect scrollRect;

        private RectTransform keybindContainer;

        /// <summary>
        /// Filled once, on the first OnEnable, and only from the gamepad container's children.
        /// Later enables skip this, so listeners are not added twice.
        /// </summary>
        private RebindActionUI[] rebindActions;

        private string lastDevice = string.Empty;

        /// <summary>
        /// Raised with the device layout name and the possibly shortened control path after a
        /// binding's icon or text has been updated.
        /// </summary>
        public static event Action<string, string> onBindingChanged;

        private void Awake()
        {
            keybindContainer = GetComponent<RectTransform>();
        }

        private void OnEnable()
        {
            PlayerInput.onControlsChanged += OnControlsChanged;
            if (rebindActions == null)
            {
                rebindActions = gamepadContainer.GetComponentsInChildren<RebindActionUI>();
                foreach (RebindActionUI rebindAction in rebindActions)
                {
                    rebindAction.GetUpdateBindingUIEvent.AddListener(OnUpdateBindingDisplay);
                    rebindAction.UpdateBindingDisplay();
                }
            }
            // lastDevice is set to the current scheme before the call below, so enabling the menu
            // on gamepad does not count as a device change and does not move the selection.
            lastDevice = PlayerInput.CurrentControlScheme;
            OnControlsChanged(PlayerInput.CurrentControlScheme);
        }

        public void OnDisable()
        {
            PlayerInput.onControlsChanged -= OnControlsChanged;

            // Stores every override in the action asset, not just those shown here, so rebinds
            // survive after the menu closes.
            Settings.CurrentSettings.SetCurrentRebinds(actions.SaveBindingOverridesAsJson());
        }

        void OnControlsChanged(string device)
        {
            if (PlayerInput.IsKeyboard)
            {
                gamepadContainer.SetActive(false);
                keyboardContainer.SetActive(true);
                if (scrollRect != null)
                {
                    StartCoroutine(DelayedScrollReset());
                }
            }
            else if (PlayerInput.IsGamepad)
            {
                keyboardContainer.SetActive(false);
                gamepadContainer.SetActive(true);

                // The first button is selected only when the scheme actually switched to gamepad,
                // not on every notification for the same scheme.
                if (lastDevice != device)
                {
                    //Select first button. 
                    SelectionManager.Selection = gameObject.GetComponent<Panel>()?.GetFirstSelection();
                }
            }
            lastDevice = device;
            // Forces the container layout to rebuild after one panel is hidden and the other
            // shown.
            Helper.ForceRebuildLayout(keybindContainer);
        }

        System.Collections.IEnumerator DelayedScrollReset()
        {
            // Waits one frame before setting the scroll position. A normalizedPosition of (1,1)
            // puts the view at the top of the vertical range.
            yield return null;
            scrollRect.normalizedPosition = Vector2.one;
        }
        void OnUpdateBindingDisplay(RebindActionUI component, string bindingDisplayString, string deviceLayoutName, string controlPath)
        {
            // A binding without a layout or path gets no icon and raises no event.
            if (string.IsNullOrEmpty(deviceLayoutName) || string.IsNullOrEmpty(controlPath))
            {
                return;
            }

            // D-pad paths are cut down to their last segment for the icon lookup and the event.
            // For example, "<Gamepad>/dpad/up" becomes "up".
            if (controlPath.Contains("dpad"))
            {
                var controlPathName = controlPath.Split('/');
                controlPath = controlPathName[controlPathName.Length - 1];
            }

            //To get input acrions icon
            Sprite icon = InputIconsManager.GetInputActionIcon(controlPath);

            TMPro.TextMeshProUGUI bindingText = component.BindingText;
            Image actionImage = component.GetActionImage;

            // With no image component, the text is left as it is and onBindingChanged is not
            // raised.
            if (actionImage == null)
            {
                return;
            }
            
            // Shows either the icon or the text, never both.
            if (icon != null)
            {
                bindingText.enabled = false;
                actionImage.sprite = icon;
                actionImage.gameObject.SetActive(true);
            }
            else
            {
                bindingText.enabled = true;
                actionImage.gameObject.SetActive(false);
            }

            onBindingChanged?.Invoke(deviceLayoutName, controlPath);
        }
    }
}
