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
        public List<InfluenceEntry> buildingInfluenceTable = new List<InfluenceEntry>();
        public List<InfluenceEntry> mergedBuildingInfluenceTable = new List<InfluenceEntry>();
        public List<InfluenceEntry> featureInfluenceTable = new List<InfluenceEntry>();
        public List<InfluenceEntry> biomeInfluenceTable = new List<InfluenceEntry>();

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
