using System;
using UnityEngine;

namespace TerraScape.Configs
{
    [Serializable]
    public class MapMarker
    {
        public MapMarkerType MarkerType;
        public string MarkerLoca;
        public Sprite Image;
        public GroundType GroundType;
        public GameObject Prefab;
        public GameObject PreviewPrefab;
    }
}
