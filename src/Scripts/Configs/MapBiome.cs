using System;
using UnityEngine;

namespace TerraScape.Configs
{
    [Serializable]
    public class MapBiome
    {
        public HexCellBiome BiomeType;
        public string Name;
        public bool CanBeChangedAsReward = true;
        public Sprite Image;
        public AudioClip AmbientClip;
        public float AmbientVolume = 1f;
        public float AmbientWeightMultiplier = 1f;
        public float vertexColorValue;
        public BiomeShaderInfos BiomeShaderInfos = new BiomeShaderInfos();
        public BiomeTextures BiomeTextures = new BiomeTextures();
    }
}
