/*
 * Turns input action bindings into icons, sprite data or action data. It takes the last path
 * segment of a bound control and looks it up in the inputIcons config. Icon and sprite lookups are
 * also keyed by the device-type string from GetDeviceType. A nested debugger class can produce a
 * simulated device type that steps through gamepad kinds each time the controls change.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.DualShock;
using UnityEngine.InputSystem.XInput;
using TerraScape.Audio;
using System;
using UnityEngine.InputSystem.Controls;
using TerraScape.Gameplay;
using TerraScape.Configs;

namespace TerraScape.UI
{
    public static class InputIconsManager
    {
        /// <summary>
        /// These strings are the device-type keys that GetDeviceType returns and that the
        /// inputIcons config lookups receive.
        /// </summary>
        const string playstationLayoutName = "DualShockGamepad";
        const string xboxLayoutName = "XInputControllerWindows";
        const string genericLayoutName = "Gamepad";
        const string keyboardMouseName = "Keyboard";
        const string steamDeckName = "SteamDeck";

        public static InputControl GetFirstControl(InputActionReference inputActionReference)
        {
            // Only the first resolved control is used, and an action with no bound controls gives
            // null, which every caller passes on as "nothing to show".
            if(inputActionReference.action.controls.Count == 0)
            {
                return null;
            }

            return inputActionReference.action.controls[0];
        }
        
        public static string GetFirstControlPath(InputActionReference inputActionReference)
        {
            if(inputActionReference.action.controls.Count == 0)
            {
                return null;
            }

            InputControl inputControl = inputActionReference.action.controls[0];
            if(inputControl == null) return null;
            
            return GetPath(inputControl);
        }

        public static string GetPath(InputControl inputControl)
        {
            // Keeps the text after the last slash: "<Gamepad>/buttonSouth" becomes "buttonSouth",
            // and a path with no slash comes back unchanged.
            string[] parts = inputControl.path.Split("/");
            return parts[parts.Length - 1];
        }
        
        public static string GetPath(string path)
        {
            string[] parts = path.Split("/");
            return parts[parts.Length - 1];
        }

        public static string GetDeviceName(InputControl inputControl)
        {
            return inputControl.device.name;
        }

        public static Sprite GetInputActionIcon(InputActionReference inputActionReference)
        {
            InputControl inputControl = GetFirstControl(inputActionReference);
            if(inputControl == null) return null;

            return GetInputActionIcon(GetPath(inputControl));
        }

        public static Sprite GetInputActionIcon(InputActionReference inputActionReference, int index)
        {
            // The index is zero-based into the action's resolved controls, and any index at or
            // past the count gives null.
            if (index >= inputActionReference.action.controls.Count)
                return null;

            InputControl inputControl = inputActionReference.action.controls[index];
            return GetInputActionIcon(GetPath(inputControl));
        }

        public static InputActionData GetInputActionData(InputActionReference inputActionReference)
        {
            InputControl inputControl = GetFirstControl(inputActionReference);
            if (inputControl == null) return null;

            return GetInputActionData(GetPath(inputControl));
        }
        
        public static InputActionData GetInputActionData(string controlPath)
        {
            // The path goes to the config unchanged, so callers must pass the last segment
            // already, as the reference overload does.
            return Configurations._configs.inputIcons.GetInputActionData(controlPath);
        }

        public static Sprite GetInputActionIcon(string controlPath)
        {
            // As with action data, the path is not shortened here, but the result also depends on
            // the current device type.
            string deviceType = GetDeviceType();
            return Configurations._configs.inputIcons.GetIcon(deviceType, controlPath);
        }        

        public static string GetInputActionSpriteData(InputActionReference inputActionReference, int index)
        {
            // A null reference becomes a null action, which the next overload turns into a null
            // result.
            return GetInputActionSpriteData(inputActionReference?.action, index);
        }

        public static string GetInputActionSpriteData(InputAction inputAction, int index)
        {
            if(inputAction == null || index >= inputAction.controls.Count)
                return null;

            InputControl inputControl = inputAction.controls[index];

            string deviceType = GetDeviceType();
            return Configurations._configs.inputIcons.SpriteData(deviceType, GetPath(inputControl));
        }

        public static string GetInputActionSpriteData(string controlPath)
        {
            string deviceType = GetDeviceType();
            // Unlike the icon and data lookups, this overload shortens the path itself, so full
            // paths such as "<Gamepad>/buttonSouth" are accepted.
            return Configurations._configs.inputIcons.SpriteData(deviceType, GetPath(controlPath));
        }

        public static string GetDeviceType()
        {
            // The checks run in priority order. The Steam Deck flag beats any gamepad type, and an
            // XInput or DualShock pad is reported even if the player is on the keyboard. Keyboard
            // is chosen only when one exists and the player is not flagged as using a gamepad, and
            // everything else falls back to the generic key.
            if (Gameplay.PlayerInput.IsSteamDeck)
            {
                return steamDeckName;
            }
            else if (Gamepad.current is XInputController)
                return xboxLayoutName;
            else if (Gamepad.current is DualShockGamepad)
                return playstationLayoutName;
            else if (Keyboard.current != null && !Gameplay.PlayerInput.IsGamepad)
                return keyboardMouseName;

            return genericLayoutName;
        }


        /************************
         * debugger
        ************************/

        static class InputIconsDebugger
        {
            enum DebuggerDeviceType
            {
                XInputController,
                DualShockGamepad,
                SteamDeck
            }

            enum TestType
            {
                Force,
                Cycle
            }

            public static bool overrideDeviceType = false;

            /// <summary>
            /// This is the simulated device. It starts at XInputController and only moves on in
            /// Cycle mode.
            /// </summary>
            static DebuggerDeviceType deviceType = DebuggerDeviceType.XInputController;

            static TestType testType = TestType.Cycle;

            static bool initialized = false;

            /// <summary>
            /// debugger
            /// </summary>
            public static string GetDeviceType()
            {
                // Force returns the fixed device, while Cycle first makes sure the change handler
                // is hooked up, and both then map it the same way.
                switch (testType)
                {
                    case TestType.Force:
                        return GetDeviceLayoutName(deviceType);

                    case TestType.Cycle:
                        Initialize();
                        return GetDeviceLayoutName(deviceType);

                }
                return GetDeviceLayoutName(deviceType);
            }

            static string GetDeviceLayoutName(DebuggerDeviceType deviceType)
            {
                // Maps simulated devices onto the same keys as real detection, so config lookups
                // need no debugger-only entries.
                switch (deviceType)
                {
                    case DebuggerDeviceType.XInputController:
                        return xboxLayoutName;

                    case DebuggerDeviceType.DualShockGamepad:
                        return playstationLayoutName;

                    case DebuggerDeviceType.SteamDeck:
                        return steamDeckName;
                }
                return genericLayoutName;
            }

            static void Initialize()
            {
                // The flag keeps the handler from subscribing twice, which would advance the
                // device twice for each change.
                if (initialized)
                    return;

                if (testType == TestType.Cycle)
                {
                    Gameplay.PlayerInput.onControlsChanged += OnControlsChanged;
                }

                initialized = true;
            }

            static void OnControlsChanged(string device)
            {
                if (Gameplay.PlayerInput.IsGamepad)
                {
                    // Steps through the three values with wraparound: XInputController (0) to
                    // DualShockGamepad (1) to SteamDeck (2), and then since 3 is not below 3, back
                    // to 0. Changes while the player is not on a gamepad leave it alone.
                    deviceType = (DebuggerDeviceType)(((int)deviceType + 1) < Enum.GetValues(typeof(DebuggerDeviceType)).Length ? ((int)deviceType + 1) : 0);
                }
            }
        }
    }
}
