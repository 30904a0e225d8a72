using System;

namespace TerraScape.Configs
{
    [Serializable]
    public struct BiomeInfluence
    {
        public HexCellBiome type;
        public int points;
        public bool highlight;
    }
}
