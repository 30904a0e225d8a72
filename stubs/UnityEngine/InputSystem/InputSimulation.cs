// Part of the Input System stand-in (Unity Input System): the host program's entry point that delivers a person's input (actions by name, keys, pointer).
using System;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public static class InputSimulation
    {
        public static int Trigger(string actionName, object value = null)
        {
            int count = Press(actionName, value);
            Release(actionName);
            return count;
        }

        public static int Press(string actionName, object value = null)
        {
            return ForEachAction(actionName, action => action.Simulate(true, value));
        }

        public static int Release(string actionName)
        {
            return ForEachAction(actionName, action => action.Simulate(false, null));
        }

        public static int SetValue(string actionName, object value)
        {
            return ForEachAction(actionName, action => action.Simulate(InputValues.Magnitude(value) > 0f, value));
        }

        public static void PressKey(Key key)
        {
            InputSystem.ChangeControl(SystemKeyboard[key], 1f);
        }

        public static void ReleaseKey(Key key)
        {
            InputSystem.ChangeControl(SystemKeyboard[key], 0f);
        }

        public static void TapKey(Key key)
        {
            PressKey(key);
            ReleaseKey(key);
        }

        public static void SetPointer(Vector2 position)
        {
            Mouse mouse = SystemMouse;
            Vector2 delta = position - mouse.position.ReadValue();
            InputSystem.ChangeControl(mouse.position, position);
            InputSystem.ChangeControl(mouse.delta, delta);
        }

        public static void Scroll(Vector2 scroll)
        {
            InputSystem.ChangeControl(SystemMouse.scroll, scroll);
        }

        public static void PressButton(int button = 0)
        {
            InputSystem.ChangeControl(MouseButton(button), 1f);
            InputSystem.ChangeControl(SystemMouse.press, 1f);
            UnityEngine.Input.SetMouseButton(button, true);
        }

        public static void ReleaseButton(int button = 0)
        {
            InputSystem.ChangeControl(MouseButton(button), 0f);
            InputSystem.ChangeControl(SystemMouse.press, 0f);
            UnityEngine.Input.SetMouseButton(button, false);
        }

        public static void Click(int button = 0)
        {
            PressButton(button);
            ReleaseButton(button);
        }

        public static void SetControl(string controlPath, object value)
        {
            foreach (InputControl control in InputControlPath.FindControls(controlPath))
            {
                InputSystem.ChangeControl(control, value);
                return;
            }
            throw new ArgumentException("No control matches '" + controlPath + "'");
        }

        private static Mouse SystemMouse
        {
            get
            {
                InputSystem.EnsureInitialized();
                return InputSystem.s_SystemMouse.added ? InputSystem.s_SystemMouse : Mouse.current;
            }
        }

        private static Keyboard SystemKeyboard
        {
            get
            {
                InputSystem.EnsureInitialized();
                return InputSystem.s_SystemKeyboard.added ? InputSystem.s_SystemKeyboard : Keyboard.current;
            }
        }

        private static ButtonControl MouseButton(int button)
        {
            Mouse mouse = SystemMouse;
            return button == 1 ? mouse.rightButton : button == 2 ? mouse.middleButton : mouse.leftButton;
        }

        private static int ForEachAction(string actionName, Action<InputAction> apply)
        {
            int count = 0;
            foreach (InputAction action in InputSystem.EnabledActions.ToArray())
            {
                if (string.Equals(action.name, actionName, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(action.ToString(), actionName, StringComparison.OrdinalIgnoreCase))
                {
                    apply(action);
                    count++;
                }
            }
            return count;
        }
    }
}
