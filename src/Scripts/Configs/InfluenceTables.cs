using System.Collections.Generic;

namespace TerraScape.Configs
{
    public class InfluenceTables
    {
        public readonly Dictionary<int, int> building = new Dictionary<int, int>();
        public readonly Dictionary<int, int> mergedBuilding = new Dictionary<int, int>();
        public readonly Dictionary<int, int> feature = new Dictionary<int, int>();
        public readonly Dictionary<int, int> biome = new Dictionary<int, int>();
        public readonly Dictionary<int, bool> buildingHighlight = new Dictionary<int, bool>();
        public readonly Dictionary<int, bool> mergedBuildingHighlight = new Dictionary<int, bool>();
        public readonly Dictionary<int, bool> featureHighlight = new Dictionary<int, bool>();
        public readonly Dictionary<int, bool> biomeHighlight = new Dictionary<int, bool>();

        public InfluenceTables(List<InfluenceEntry> buildings, List<InfluenceEntry> mergedBuildings, List<InfluenceEntry> features, List<InfluenceEntry> biomes)
        {
            Add(buildings, building, buildingHighlight);
            Add(mergedBuildings, mergedBuilding, mergedBuildingHighlight);
            Add(features, feature, featureHighlight);
            Add(biomes, biome, biomeHighlight);
        }

        public InfluenceTables(InfluenceTables baseTables, List<InfluenceEntry> buildings, List<InfluenceEntry> mergedBuildings, List<InfluenceEntry> features, List<InfluenceEntry> biomes)
        {
            Copy(baseTables.building, building);
            Copy(baseTables.mergedBuilding, mergedBuilding);
            Copy(baseTables.feature, feature);
            Copy(baseTables.biome, biome);
            Copy(baseTables.buildingHighlight, buildingHighlight);
            Copy(baseTables.mergedBuildingHighlight, mergedBuildingHighlight);
            Copy(baseTables.featureHighlight, featureHighlight);
            Copy(baseTables.biomeHighlight, biomeHighlight);
            Add(buildings, building, buildingHighlight);
            Add(mergedBuildings, mergedBuilding, mergedBuildingHighlight);
            Add(features, feature, featureHighlight);
            Add(biomes, biome, biomeHighlight);
        }

        private static void Add(List<InfluenceEntry> entries, Dictionary<int, int> points, Dictionary<int, bool> highlights)
        {
            if (entries == null)
            {
                return;
            }
            for (int i = 0; i < entries.Count; i++)
            {
                points[entries[i].type] = entries[i].points;
                highlights[entries[i].type] = entries[i].highlight;
            }
        }

        private static void Copy<T>(Dictionary<int, T> source, Dictionary<int, T> target)
        {
            foreach (KeyValuePair<int, T> pair in source)
            {
                target[pair.Key] = pair.Value;
            }
        }
    }
}
