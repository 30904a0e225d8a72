using System;

namespace TerraScape.Configs
{
    [Serializable]
    public struct MapTier
    {
        public TierType tierType;
        public int playerLevel;
    }
}
