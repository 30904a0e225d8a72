// Stand-in for the Input System's devices (Unity Input System): InputDevice, Pointer, Mouse, Keyboard, Gamepad and their controls.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public class InputDevice : InputControl
    {
        internal readonly List<InputControl> m_Controls = new List<InputControl>();

        public InputDevice()
        {
            device = this;
            layout = GetType().Name;
            name = layout;
        }

        public bool added { get; internal set; }

        public override string path
        {
            get { return "/" + name; }
        }

        public override object ReadValueAsObject()
        {
            return null;
        }

        internal override void WriteValueFromObject(object value)
        {
        }

        public virtual void MakeCurrent()
        {
        }

        internal TControl AddControl<TControl>(string controlName, string display = null, string shortDisplay = null) where TControl : InputControl, new()
        {
            TControl control = new TControl();
            control.name = controlName;
            control.device = this;
            control.layout = typeof(TControl).Name.Replace("Control", string.Empty);
            control.displayName = display;
            control.shortDisplayName = shortDisplay;
            m_Controls.Add(control);
            return control;
        }

        internal InputControl FindControl(string controlName)
        {
            foreach (InputControl control in m_Controls)
            {
                if (string.Equals(control.name, controlName, StringComparison.OrdinalIgnoreCase))
                {
                    return control;
                }
            }
            return null;
        }

        internal bool IsOfLayout(string layoutName)
        {
            if (string.Equals(layout, layoutName, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            for (Type type = GetType(); type != null && type != typeof(InputControl); type = type.BaseType)
            {
                if (string.Equals(type.Name, layoutName, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }
    }

    public class Pointer : InputDevice
    {
        public Pointer()
        {
            position = AddControl<Vector2Control>("position");
            delta = AddControl<Vector2Control>("delta");
            press = AddControl<ButtonControl>("press");
        }

        public Vector2Control position { get; }

        public Vector2Control delta { get; }

        public ButtonControl press { get; }

        public static Pointer current { get; internal set; }

        public override void MakeCurrent()
        {
            current = this;
        }
    }

    public class Mouse : Pointer
    {
        private static Mouse s_Current;

        public Mouse()
        {
            scroll = AddControl<Vector2Control>("scroll");
            leftButton = AddControl<ButtonControl>("leftButton", "Left Button", "LMB");
            rightButton = AddControl<ButtonControl>("rightButton", "Right Button", "RMB");
            middleButton = AddControl<ButtonControl>("middleButton", "Middle Button", "MMB");
        }

        public static Mouse current
        {
            get
            {
                InputSystem.EnsureInitialized();
                return s_Current;
            }
        }

        public Vector2Control scroll { get; }

        public ButtonControl leftButton { get; }

        public ButtonControl rightButton { get; }

        public ButtonControl middleButton { get; }

        public void WarpCursorPosition(Vector2 position)
        {
            InputSystem.ChangeControl(this.position, position, false);
        }

        public override void MakeCurrent()
        {
            base.MakeCurrent();
            s_Current = this;
        }

        internal static void ClearCurrent(Mouse mouse)
        {
            if (s_Current == mouse)
            {
                s_Current = null;
            }
        }
    }

    public class Keyboard : InputDevice
    {
        private static Keyboard s_Current;
        private readonly Dictionary<Key, KeyControl> m_Keys = new Dictionary<Key, KeyControl>();

        public Keyboard()
        {
            foreach (Key key in Enum.GetValues(typeof(Key)))
            {
                if (key == Key.None)
                {
                    continue;
                }
                string keyName = key.ToString();
                string controlName = keyName.StartsWith("Digit") ? keyName.Substring(5) : char.ToLowerInvariant(keyName[0]) + keyName.Substring(1);
                m_Keys[key] = AddControl<KeyControl>(controlName);
            }
        }

        public static Keyboard current
        {
            get
            {
                InputSystem.EnsureInitialized();
                return s_Current;
            }
        }

        public KeyControl this[Key key]
        {
            get { return m_Keys[key]; }
        }

        public KeyControl enterKey
        {
            get { return m_Keys[Key.Enter]; }
        }

        public KeyControl hKey
        {
            get { return m_Keys[Key.H]; }
        }

        public KeyControl wKey
        {
            get { return m_Keys[Key.W]; }
        }

        public override void MakeCurrent()
        {
            s_Current = this;
        }

        internal static void ClearCurrent(Keyboard keyboard)
        {
            if (s_Current == keyboard)
            {
                s_Current = null;
            }
        }
    }

    public class Gamepad : InputDevice
    {
        private static Gamepad s_Current;

        public Gamepad()
        {
            foreach (string button in new[] { "buttonSouth", "buttonEast", "buttonWest", "buttonNorth", "leftShoulder", "rightShoulder",
                "leftTrigger", "rightTrigger", "startButton", "selectButton", "leftStickButton", "rightStickButton" })
            {
                AddControl<ButtonControl>(button);
            }
            foreach (string stick in new[] { "leftStick", "rightStick", "dpad" })
            {
                AddControl<Vector2Control>(stick);
            }
        }

        public static Gamepad current
        {
            get
            {
                InputSystem.EnsureInitialized();
                return s_Current;
            }
        }

        public override void MakeCurrent()
        {
            s_Current = this;
        }

        internal static void ClearCurrent(Gamepad gamepad)
        {
            if (s_Current == gamepad)
            {
                s_Current = null;
            }
        }
    }

    public enum Key
    {
        None,
        Space,
        Enter,
        Tab,
        Backquote,
        Quote,
        Semicolon,
        Comma,
        Period,
        Slash,
        Backslash,
        LeftBracket,
        RightBracket,
        Minus,
        Equals,
        A,
        B,
        C,
        D,
        E,
        F,
        G,
        H,
        I,
        J,
        K,
        L,
        M,
        N,
        O,
        P,
        Q,
        R,
        S,
        T,
        U,
        V,
        W,
        X,
        Y,
        Z,
        Digit1,
        Digit2,
        Digit3,
        Digit4,
        Digit5,
        Digit6,
        Digit7,
        Digit8,
        Digit9,
        Digit0,
        LeftShift,
        RightShift,
        LeftAlt,
        RightAlt,
        LeftCtrl,
        RightCtrl,
        LeftMeta,
        RightMeta,
        ContextMenu,
        Escape,
        LeftArrow,
        RightArrow,
        UpArrow,
        DownArrow,
        Backspace,
        PageDown,
        PageUp,
        Home,
        End,
        Insert,
        Delete,
        CapsLock,
        NumLock,
        PrintScreen,
        ScrollLock,
        Pause,
        NumpadEnter,
        NumpadDivide,
        NumpadMultiply,
        NumpadPlus,
        NumpadMinus,
        NumpadPeriod,
        NumpadEquals,
        Numpad0,
        Numpad1,
        Numpad2,
        Numpad3,
        Numpad4,
        Numpad5,
        Numpad6,
        Numpad7,
        Numpad8,
        Numpad9,
        F1,
        F2,
        F3,
        F4,
        F5,
        F6,
        F7,
        F8,
        F9,
        F10,
        F11,
        F12
    }
}

namespace UnityEngine.InputSystem.DualShock
{
    public class DualShockGamepad : Gamepad
    {
    }
}

namespace UnityEngine.InputSystem.XInput
{
    public class XInputController : Gamepad
    {
    }
}
