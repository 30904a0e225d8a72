using System;
using UnityEngine;

namespace TerraScape.Configs
{
    [Serializable]
    public class BiomeShaderInfos
    {
        public Texture2D baseMap;
        public float transitionAlpha;
        public float vertextColorAlpha;
    }
}
