using System;

namespace TerraScape.Configs
{
    [Serializable]
    public struct FeatureSpawnChance
    {
        public HexCellFeature featureType;
        public float chance;
    }
}
