namespace TerraScape.Configs
{
    public struct BuildingData
    {
        public Building building;
        public BuildingType buildingType;
        public LegendaryBuildingType legendaryBuildingType;
        public int prefabIndex;

        public BuildingData(Building building, LegendaryBuildingType legendaryBuildingType, int prefabIndex)
        {
            this.building = building;
            this.buildingType = building != null ? building.BuildingType : BuildingType.None;
            this.legendaryBuildingType = legendaryBuildingType;
            this.prefabIndex = prefabIndex;
        }
    }
}
