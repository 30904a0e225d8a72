using System;

namespace TerraScape.Configs
{
    [Serializable]
    public class BuildingStack
    {
        public BuildingType buildingType;
        public LegendaryBuildingType legendaryBuildingType;
        public int count;
        public bool infinite;

        public BuildingStack()
        {
        }

        public BuildingStack(BuildingType buildingType, LegendaryBuildingType legendaryBuildingType, int count)
        {
            this.buildingType = buildingType;
            this.legendaryBuildingType = legendaryBuildingType;
            this.count = count;
        }

        public BuildingStack(BuildingType buildingType, bool infinite)
        {
            this.buildingType = buildingType;
            this.legendaryBuildingType = LegendaryBuildingType.None;
            this.count = 1;
            this.infinite = infinite;
        }
    }
}
