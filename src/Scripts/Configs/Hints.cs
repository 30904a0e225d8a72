using System;
using System.Collections.Generic;
using UnityEngine;

namespace TerraScape.Configs
{
    [Serializable]
    public class Hints
    {
        public List<GameEventSetting> settings = new List<GameEventSetting>();
        public GameObject tooltipPrefab;

        public List<GameEventSetting> GetAllSettings()
        {
            return settings;
        }

        public GameObject GetTooltipPrefab()
        {
            return tooltipPrefab;
        }
    }
}
