using System;
using System.Collections.Generic;
using UnityEngine;

namespace TerraScape.Configs
{
    [Serializable]
    public class InputActionData
    {
        [Serializable]
        public class DeviceIcon
        {
            public string deviceType;
            public Sprite icon;
            public string spriteData;
        }

        public string controlPath;
        public string displayName;
        public List<DeviceIcon> deviceIcons = new List<DeviceIcon>();

        public DeviceIcon GetDeviceIcon(string deviceType)
        {
            return deviceIcons.Find(x => x.deviceType == deviceType);
        }
    }
}
