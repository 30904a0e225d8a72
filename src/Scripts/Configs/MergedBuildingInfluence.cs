using System;

namespace TerraScape.Configs
{
    [Serializable]
    public struct MergedBuildingInfluence
    {
        public MergedBuildingType type;
        public int points;
        public bool highlight;
    }
}
