using System;
using UnityEngine;

namespace TerraScape.Configs
{
    [Serializable]
    public class BiomeShaderInfos
    {
        public Texture baseMap;
        public float transitionAlpha;
        public float vertextColorAlpha;
    }
}
