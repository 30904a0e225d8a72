using System;
using UnityEngine;

namespace TerraScape.Configs
{
    [Serializable]
    public class BiomeTextures
    {
        public Texture2D baseMap;
    }
}
