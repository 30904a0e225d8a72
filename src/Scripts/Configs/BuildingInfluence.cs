using System;

namespace TerraScape.Configs
{
    [Serializable]
    public struct BuildingInfluence
    {
        public BuildingType type;
        public int points;
        public bool highlight;
    }
}
