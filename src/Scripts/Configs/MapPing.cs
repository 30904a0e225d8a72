using System;
using UnityEngine;

namespace TerraScape.Configs
{
    [Serializable]
    public class MapPing
    {
        public GroundType GroundType;
        public GameObject Prefab;
        public GameObject PreviewPrefab;
        public AudioClip PingSfx;
        public float PlaceSfxVolumeScale = 1f;
    }
}
