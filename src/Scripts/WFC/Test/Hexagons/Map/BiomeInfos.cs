using System.Collections.Generic;
using UnityEngine;

namespace TerraScape.WFC.Test.Hexagons.Map
{
    [CreateAssetMenu(fileName = "BiomeInfos", menuName = "TerraScape/WFC/Biome Infos")]
    public class BiomeInfos : ScriptableObject
    {
        [SerializeField]
        List<BiomeInfo> biomeInfos = new List<BiomeInfo>
        {
            new BiomeInfo(Biome.Water, 1f, Biome.Sand),
            new BiomeInfo(Biome.Sand, 1f, Biome.Water, Biome.Grasslands, Biome.Dried),
            new BiomeInfo(Biome.Grasslands, 3f, Biome.Sand, Biome.Forest, Biome.Hills, Biome.Dried),
            new BiomeInfo(Biome.Forest, 2f, Biome.Grasslands, Biome.SnowForest, Biome.Hills),
            new BiomeInfo(Biome.SnowForest, 1f, Biome.Forest, Biome.Hills),
            new BiomeInfo(Biome.Hills, 1f, Biome.Grasslands, Biome.Forest, Biome.SnowForest, Biome.Dried),
            new BiomeInfo(Biome.Dried, 0.5f, Biome.Sand, Biome.Grasslands, Biome.Hills)
        };

        public BiomeInfo GetBiomeInfo(Biome biome)
        {
            for (int i = 0; i < biomeInfos.Count; i++)
            {
                if (biomeInfos[i].biome == biome)
                    return biomeInfos[i];
            }
            return null;
        }

        /// <summary>
        /// True if cells of the two biomes may lie next to each other.
        /// </summary>
        public bool CanBeNeighbors(Biome biome, Biome otherBiome)
        {
            if (biome == otherBiome)
                return true;

            BiomeInfo info = GetBiomeInfo(biome);
            BiomeInfo otherInfo = GetBiomeInfo(otherBiome);
            return (info != null && info.neighbors.Contains(otherBiome)) || (otherInfo != null && otherInfo.neighbors.Contains(biome));
        }

        public float GetWeight(Biome biome)
        {
            BiomeInfo info = GetBiomeInfo(biome);
            return info != null ? info.weight : 1f;
        }
    }
}
