using System;
using TerraScape.GameEvents;
using UnityEngine;

namespace TerraScape.Configs
{
    [Serializable]
    public class GameEventSetting
    {
        public string ID;
        public string Name;
        public GameObject Prefab;

        public GameObject GetPrefab => Prefab;
        public string GetName => string.IsNullOrEmpty(Name) ? ID : Name;

        public bool CanCreate()
        {
            if (Prefab == null)
            {
                return false;
            }
            return Prefab.GetComponent<GameEvent>().CanCreateEvent();
        }
    }
}
