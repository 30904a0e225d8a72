using System;
using System.Collections.Generic;
using UnityEngine;

namespace TerraScape.Configs
{
    [Serializable]
    public class InputIcons
    {
        public List<InputActionData> inputActions = new List<InputActionData>();

        public InputActionData GetInputActionData(string controlPath)
        {
            return inputActions.Find(x => x.controlPath == controlPath);
        }

        public Sprite GetIcon(string deviceType, string controlPath)
        {
            InputActionData.DeviceIcon deviceIcon = GetInputActionData(controlPath)?.GetDeviceIcon(deviceType);
            return deviceIcon != null ? deviceIcon.icon : null;
        }

        public string SpriteData(string deviceType, string controlPath)
        {
            InputActionData.DeviceIcon deviceIcon = GetInputActionData(controlPath)?.GetDeviceIcon(deviceType);
            return deviceIcon != null ? deviceIcon.spriteData : null;
        }
    }
}
