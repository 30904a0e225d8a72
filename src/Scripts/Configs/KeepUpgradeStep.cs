using System;

namespace TerraScape.Configs
{
    [Serializable]
    public struct KeepUpgradeStep
    {
        public int keepLevel;
        public int playerLevel;
        public BuildingVariant keepVariant;
        public int additionalPoints;
        public int selectableDecks;
        public int selectableExtras;
    }
}
