using System;

namespace TerraScape.Configs
{
    [Serializable]
    public struct RangeReward
    {
        public RangeRewardType rewardType;
        public int range;
        public HexCellFeature feature;
        public HexCellBiome biome;
    }
}
