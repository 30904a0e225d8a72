using System;
using TerraScape.WFC.Test.Hexagons.Map;

namespace TerraScape.WFC.Test.Hexagons
{
    [Serializable]
    public class Module
    {
        public string name;
        public Biome biome;
        public float weight = 1f;

        public Module()
        {
        }

        public Module(string name, Biome biome, float weight)
        {
            this.name = name;
            this.biome = biome;
            this.weight = weight;
        }
    }
}
