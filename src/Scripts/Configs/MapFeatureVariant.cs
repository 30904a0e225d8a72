using System;
using UnityEngine;

namespace TerraScape.Configs
{
    [Serializable]
    public class MapFeatureVariant
    {
        public string id;
        public string LocaID;
        public Sprite OverrideImage;
        public GameObject prefab;
        public bool IsUnlockable;
        public string UnlockID;
    }
}
