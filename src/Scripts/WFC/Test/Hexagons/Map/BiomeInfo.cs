using System;
using System.Collections.Generic;

namespace TerraScape.WFC.Test.Hexagons.Map
{
    [Serializable]
    public class BiomeInfo
    {
        public Biome biome;
        public float weight = 1f;
        /// <summary>
        /// The biomes that may lie next to this biome, besides itself.
        /// </summary>
        public List<Biome> neighbors = new List<Biome>();

        public BiomeInfo()
        {
        }

        public BiomeInfo(Biome biome, float weight, params Biome[] neighbors)
        {
            this.biome = biome;
            this.weight = weight;
            this.neighbors = new List<Biome>(neighbors);
        }
    }
}
