using System;
using UnityEngine;

namespace TerraScape.Configs
{
    [Serializable]
    public struct MapMarkerColor
    {
        public MapMarkerColorType colorType;
        public Color meshColor;
        public Color decalColor;
    }
}
