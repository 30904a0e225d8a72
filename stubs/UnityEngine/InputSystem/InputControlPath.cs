// Stand-in for the Input System's control path matching (Unity Input System): "<Layout>/control" and "/Device/control" paths.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    internal static class InputControlPath
    {
        internal static bool Split(string path, out string devicePart, out bool isLayout, out string controlPart)
        {
            devicePart = null;
            controlPart = null;
            isLayout = false;
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }
            string trimmed = path.Trim();
            int slash;
            if (trimmed.StartsWith("<"))
            {
                int close = trimmed.IndexOf('>');
                if (close < 0)
                {
                    return false;
                }
                devicePart = trimmed.Substring(1, close - 1);
                isLayout = true;
                slash = trimmed.IndexOf('/', close);
            }
            else
            {
                string rest = trimmed.TrimStart('/');
                slash = rest.IndexOf('/');
                devicePart = slash < 0 ? rest : rest.Substring(0, slash);
                trimmed = rest;
            }
            controlPart = slash < 0 ? string.Empty : trimmed.Substring(slash + 1);
            int brace = devicePart.IndexOf('{');
            if (brace >= 0)
            {
                devicePart = devicePart.Substring(0, brace);
            }
            return true;
        }

        internal static bool Matches(string path, InputControl control)
        {
            if (control == null || control.device == null || !Split(path, out string devicePart, out bool isLayout, out string controlPart))
            {
                return false;
            }
            InputDevice device = control.device;
            bool deviceMatches = devicePart == "*"
                || (isLayout ? device.IsOfLayout(devicePart) : string.Equals(device.name, devicePart, StringComparison.OrdinalIgnoreCase));
            if (!deviceMatches)
            {
                return false;
            }
            return controlPart == "*" || string.Equals(controlPart, control.name, StringComparison.OrdinalIgnoreCase);
        }

        internal static List<InputControl> FindControls(string path)
        {
            List<InputControl> result = new List<InputControl>();
            if (!Split(path, out _, out _, out _))
            {
                return result;
            }
            foreach (InputDevice device in InputSystem.devices)
            {
                foreach (InputControl control in device.m_Controls)
                {
                    if (Matches(path, control))
                    {
                        result.Add(control);
                    }
                }
            }
            return result;
        }

        internal static string ToHumanReadableString(string path, out string deviceLayoutName, out string controlPath, InputBinding.DisplayStringOptions options)
        {
            deviceLayoutName = null;
            controlPath = null;
            if (!Split(path, out string devicePart, out bool isLayout, out string controlPart))
            {
                return string.Empty;
            }
            deviceLayoutName = devicePart;
            controlPath = controlPart;
            List<InputControl> controls = FindControls(path);
            string text;
            if (controls.Count > 0)
            {
                InputControl control = controls[0];
                bool useShort = (options & InputBinding.DisplayStringOptions.DontUseShortDisplayNames) == 0;
                text = useShort && !string.IsNullOrEmpty(control.shortDisplayName) ? control.shortDisplayName : control.displayName;
                if (isLayout)
                {
                    deviceLayoutName = control.device.layout;
                }
            }
            else
            {
                int lastSlash = controlPart.LastIndexOf('/');
                string last = lastSlash < 0 ? controlPart : controlPart.Substring(lastSlash + 1);
                text = last.Length == 0 ? string.Empty : char.ToUpperInvariant(last[0]) + last.Substring(1);
            }
            if ((options & InputBinding.DisplayStringOptions.DontOmitDevice) != 0)
            {
                text += " [" + devicePart + "]";
            }
            return text;
        }
    }
}
