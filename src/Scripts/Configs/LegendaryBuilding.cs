using System;
using System.Collections.Generic;
using UnityEngine;

namespace TerraScape.Configs
{
    [Serializable]
    public class LegendaryBuilding
    {
        public LegendaryBuildingType LegendaryBuildingType;
        public string DescriptionLocaString;
        public int Range = -1;
        public int RecyclePoints = -1;
        public RangeReward RangeReward;
        public Sprite CustomFrame;
        public List<BuildingInfluence> buildingInfluenceTable = new List<BuildingInfluence>();
        public List<MergedBuildingInfluence> mergedBuildingInfluenceTable = new List<MergedBuildingInfluence>();
        public List<FeatureInfluence> featureInfluenceTable = new List<FeatureInfluence>();
        public List<BiomeInfluence> biomeInfluenceTable = new List<BiomeInfluence>();

        [NonSerialized] private InfluenceTables tables;

        public InfluenceTables GetTables(InfluenceTables baseTables)
        {
            if (tables == null)
            {
                tables = new InfluenceTables(baseTables, buildingInfluenceTable, mergedBuildingInfluenceTable, featureInfluenceTable, biomeInfluenceTable);
            }
            return tables;
        }
    }
}
