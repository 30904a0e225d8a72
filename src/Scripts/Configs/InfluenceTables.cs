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

        public InfluenceTables(InfluenceTables baseTables, List<BuildingInfluence> buildings, List<MergedBuildingInfluence> mergedBuildings,
            List<FeatureInfluence> features, List<BiomeInfluence> biomes)
        {
            if (baseTables != null)
            {
                Copy(baseTables.building, building);
                Copy(baseTables.mergedBuilding, mergedBuilding);
                Copy(baseTables.feature, feature);
                Copy(baseTables.biome, biome);
                Copy(baseTables.buildingHighlight, buildingHighlight);
                Copy(baseTables.mergedBuildingHighlight, mergedBuildingHighlight);
                Copy(baseTables.featureHighlight, featureHighlight);
                Copy(baseTables.biomeHighlight, biomeHighlight);
            }
            if (buildings != null)
            {
                foreach (BuildingInfluence influence in buildings)
                {
                    Set(building, buildingHighlight, (int)influence.type, influence.points, influence.highlight);
                }
            }
            if (mergedBuildings != null)
            {
                foreach (MergedBuildingInfluence influence in mergedBuildings)
                {
                    Set(mergedBuilding, mergedBuildingHighlight, (int)influence.type, influence.points, influence.highlight);
                }
            }
            if (features != null)
            {
                foreach (FeatureInfluence influence in features)
                {
                    Set(feature, featureHighlight, (int)influence.type, influence.points, influence.highlight);
                }
            }
            if (biomes != null)
            {
                foreach (BiomeInfluence influence in biomes)
                {
                    Set(biome, biomeHighlight, (int)influence.type, influence.points, influence.highlight);
                }
            }
        }

        private static void Set(Dictionary<int, int> points, Dictionary<int, bool> highlights, int key, int value, bool highlight)
        {
            points[key] = value;
            highlights[key] = highlight;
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
