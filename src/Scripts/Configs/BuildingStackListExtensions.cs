using System.Collections.Generic;

namespace TerraScape.Configs
{
    public static class BuildingStackListExtensions
    {
        public static void AddOrRemoveBuilding(this List<BuildingStack> stacks, BuildingType buildingType, LegendaryBuildingType legendaryBuildingType, int count)
        {
            int index = stacks.FindIndex(x => x.buildingType == buildingType && x.legendaryBuildingType == legendaryBuildingType);
            if (index < 0)
            {
                if (count > 0)
                {
                    stacks.Add(new BuildingStack(buildingType, legendaryBuildingType, count));
                }
                return;
            }
            if (stacks[index].infinite)
            {
                return;
            }
            stacks[index].count += count;
            if (stacks[index].count <= 0)
            {
                stacks.RemoveAt(index);
            }
        }

        public static void SetBuilding(this List<BuildingStack> stacks, BuildingType buildingType, LegendaryBuildingType legendaryBuildingType, int count)
        {
            int index = stacks.FindIndex(x => x.buildingType == buildingType && x.legendaryBuildingType == legendaryBuildingType);
            if (count <= 0)
            {
                if (index >= 0)
                {
                    stacks.RemoveAt(index);
                }
                return;
            }
            if (index < 0)
            {
                stacks.Add(new BuildingStack(buildingType, legendaryBuildingType, count));
            }
            else
            {
                stacks[index].count = count;
            }
        }
    }
}
