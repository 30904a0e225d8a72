// Stand-in for the Input System's static InputSystem (Unity Input System): devices, project-wide actions and the input update.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public static class InputSystem
    {
        private static readonly List<InputDevice> s_Devices = new List<InputDevice>();
        private static readonly List<InputAction> s_EnabledActions = new List<InputAction>();
        private static InputActionAsset s_Actions;
        private static bool s_Initialized;
        internal static Mouse s_SystemMouse;
        internal static Keyboard s_SystemKeyboard;

        static InputSystem()
        {
            EngineLoop.BeforeUpdate += OnBeforeUpdate;
        }

        public static event Action onAfterUpdate;

        public static ReadOnlyArray<InputDevice> devices
        {
            get
            {
                EnsureInitialized();
                return s_Devices.ToArray();
            }
        }

        public static InputActionAsset actions
        {
            get { return s_Actions; }
            set
            {
                s_Actions = value;
                if (value != null)
                {
                    value.Enable();
                }
            }
        }

        public static InputDevice AddDevice(string layout)
        {
            InputDevice device;
            if (layout.EndsWith("Mouse", StringComparison.OrdinalIgnoreCase))
            {
                device = new Mouse();
            }
            else if (layout.EndsWith("Keyboard", StringComparison.OrdinalIgnoreCase))
            {
                device = new Keyboard();
            }
            else if (layout.IndexOf("DualShock", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                device = new DualShock.DualShockGamepad();
            }
            else if (layout.IndexOf("XInput", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                device = new XInput.XInputController();
            }
            else if (layout.EndsWith("Gamepad", StringComparison.OrdinalIgnoreCase))
            {
                device = new Gamepad();
            }
            else
            {
                throw new ArgumentException("Unknown device layout: " + layout);
            }
            device.layout = layout;
            device.name = layout;
            AddDevice(device);
            return device;
        }

        public static TDevice AddDevice<TDevice>(string name = null) where TDevice : InputDevice, new()
        {
            TDevice device = new TDevice();
            if (name != null)
            {
                device.name = name;
            }
            AddDevice(device);
            return device;
        }

        public static void AddDevice(InputDevice device)
        {
            EnsureInitialized();
            if (device.added)
            {
                return;
            }
            int sameName = 0;
            foreach (InputDevice other in s_Devices)
            {
                if (other.name == device.name || other.name.StartsWith(device.name) && int.TryParse(other.name.Substring(device.name.Length), out _))
                {
                    sameName++;
                }
            }
            if (sameName > 0)
            {
                device.name += sameName;
            }
            device.added = true;
            s_Devices.Add(device);
            device.MakeCurrent();
        }

        public static void RemoveDevice(InputDevice device)
        {
            if (!s_Devices.Remove(device))
            {
                return;
            }
            device.added = false;
            Mouse.ClearCurrent(device as Mouse);
            Keyboard.ClearCurrent(device as Keyboard);
            Gamepad.ClearCurrent(device as Gamepad);
            foreach (InputDevice other in s_Devices)
            {
                if (other is Mouse && Mouse.current == null || other is Keyboard && Keyboard.current == null || other is Gamepad && Gamepad.current == null)
                {
                    other.MakeCurrent();
                }
            }
        }

        internal static void EnsureInitialized()
        {
            if (s_Initialized)
            {
                return;
            }
            s_Initialized = true;
            s_SystemKeyboard = new Keyboard();
            s_SystemMouse = new Mouse();
            AddDevice(s_SystemKeyboard);
            AddDevice(s_SystemMouse);
        }

        internal static int CurrentInputFrame
        {
            get { return EngineLoop.InFrame ? Time.frameCount : Time.frameCount + 1; }
        }

        internal static void ChangeControl(InputControl control, object value, bool makeCurrent = true)
        {
            control.WriteValueFromObject(value);
            control.m_ChangedFrame = CurrentInputFrame;
            InputDevice device = control.device;
            if (device != null && makeCurrent)
            {
                device.MakeCurrent();
                if (control.EvaluateMagnitude() > 0f)
                {
                    PlayerInput.OnDeviceActuated(device);
                }
            }
            if (InputActionRebindingExtensions.RebindingOperation.s_Active?.OnControlChanged(control) == true)
            {
                return;
            }
            foreach (InputAction action in s_EnabledActions.ToArray())
            {
                if (action.enabled && action.IsBoundTo(control))
                {
                    action.OnControlChanged(control);
                }
            }
        }

        internal static void RegisterEnabled(InputAction action, bool enabled)
        {
            if (enabled)
            {
                if (!s_EnabledActions.Contains(action))
                {
                    s_EnabledActions.Add(action);
                }
            }
            else
            {
                s_EnabledActions.Remove(action);
            }
        }

        internal static List<InputAction> EnabledActions
        {
            get { return s_EnabledActions; }
        }

        private static void OnBeforeUpdate()
        {
            foreach (InputDevice device in s_Devices.ToArray())
            {
                Pointer pointer = device as Pointer;
                if (pointer != null && pointer.delta.ReadValue() != Vector2.zero && pointer.delta.m_ChangedFrame < Time.frameCount)
                {
                    ChangeControl(pointer.delta, Vector2.zero, false);
                }
                Mouse mouse = device as Mouse;
                if (mouse != null && mouse.scroll.ReadValue() != Vector2.zero && mouse.scroll.m_ChangedFrame < Time.frameCount)
                {
                    ChangeControl(mouse.scroll, Vector2.zero, false);
                }
            }
            foreach (InputAction action in s_EnabledActions.ToArray())
            {
                action.UpdateHold();
            }
            onAfterUpdate?.Invoke();
        }
    }
}
