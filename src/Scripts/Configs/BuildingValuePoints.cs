using System;

namespace TerraScape.Configs
{
    [Serializable]
    public struct BuildingValuePoints
    {
        public BuildingValue buildingValue;
        public int points;
    }
}
