using System;
using System.Collections.Generic;
using TerraScape.Utilities;
using UnityEngine;

namespace TerraScape.Configs
{
    [Serializable]
    public class Building
    {
        [Serializable]
        public struct WeightedPrefab
        {
            public string id;
            public BuildingVariant buildingVariant;
            public int weight;
            public GameObject prefab;
            public List<SeasonalPrefab> seasonalPrefabs;
            public RangeReward rangeReward;
            public bool useTerraceTransitionAssets;
            public bool IsUnlockable;
            public string UnlockID;
            public string overrideLocaID;
            public Sprite overrideImage;

            public GameObject GetPrefab(SeasonalEventType seasonalEventType)
            {
                if (seasonalPrefabs != null)
                {
                    for (int i = 0; i < seasonalPrefabs.Count; i++)
                    {
                        if (seasonalPrefabs[i].seasonalEventType == seasonalEventType && seasonalPrefabs[i].prefab != null)
                        {
                            return seasonalPrefabs[i].prefab;
                        }
                    }
                }
                return prefab;
            }
        }

        [Serializable]
        public struct SeasonalPrefab
        {
            public SeasonalEventType seasonalEventType;
            public GameObject prefab;
        }

        public BuildingType BuildingType;
        public string BuildingName;
        public string BuildingLoca;
        public string TooltipLoca;
        public string BuildingDescription;
        public DeckType MainBuildingInDeck;
        public BuildingValue BuildingValue;
        public GroundType GroundType;
        public RotationStep RotationStep;
        public int BasePoints;
        public int QualityPoints;
        public int QualityPenalty;
        public int Range;
        public int RecyclePoints;
        public bool ChangeMapBiomeOnPreview;
        public HexCellBiome ChangedMapBiome;
        public Sprite Image;
        public Sprite BakedImage;
        public Sprite NoticeImage;
        public AudioClip AmbientClip;
        public float AmbientVolume = 1f;
        public Texture2D DecalHighlightTexture;
        public Color DecalHighlightColor = Color.white;
        public List<WeightedPrefab> WeightedPrefabs = new List<WeightedPrefab>();
        public List<LegendaryBuilding> LegendaryBuildings = new List<LegendaryBuilding>();
        public List<BuildingInfluence> buildingInfluences = new List<BuildingInfluence>();
        public List<MergedBuildingInfluence> mergedBuildingInfluences = new List<MergedBuildingInfluence>();
        public List<FeatureInfluence> featureInfluences = new List<FeatureInfluence>();
        public List<BiomeInfluence> biomeInfluences = new List<BiomeInfluence>();

        [NonSerialized] private InfluenceTables baseTables;

        public string ToConsoleString(int indentation = 0)
        {
            return Helper.GetIndentationStr(indentation) + BuildingName + " (Type: " + BuildingType + ", Deck: " + MainBuildingInDeck
                + ", Points: " + BasePoints + ", Range: " + Range + ")";
        }

        public int GetRange(LegendaryBuildingType legendaryBuildingType)
        {
            LegendaryBuilding legendaryBuilding = GetLegendaryBuildingByType(legendaryBuildingType);
            if (legendaryBuilding != null && legendaryBuilding.Range > -1)
            {
                return legendaryBuilding.Range;
            }
            return Range;
        }

        public int GetRecyclePoints(LegendaryBuildingType legendaryBuildingType)
        {
            LegendaryBuilding legendaryBuilding = GetLegendaryBuildingByType(legendaryBuildingType);
            if (legendaryBuilding != null && legendaryBuilding.RecyclePoints > -1)
            {
                return legendaryBuilding.RecyclePoints;
            }
            return RecyclePoints;
        }

        public LegendaryBuilding GetLegendaryBuildingByType(LegendaryBuildingType legendaryBuildingType)
        {
            if (legendaryBuildingType == LegendaryBuildingType.None)
            {
                return null;
            }
            for (int i = 0; i < LegendaryBuildings.Count; i++)
            {
                if (LegendaryBuildings[i].LegendaryBuildingType == legendaryBuildingType)
                {
                    return LegendaryBuildings[i];
                }
            }
            return null;
        }

        public WeightedPrefab GetWeightedPrefabByIndex(int index)
        {
            if (index < 0 || index >= WeightedPrefabs.Count)
            {
                index = 0;
            }
            return WeightedPrefabs[index];
        }

        public int GetRandomPrefabIndex(List<WeightedPrefab> selectablePrefabs, BuildingVariant variant)
        {
            List<WeightedPrefab> candidates = selectablePrefabs.FindAll(x => x.buildingVariant == variant);
            if (candidates.Count == 0)
            {
                candidates = selectablePrefabs;
            }
            int totalWeight = 0;
            for (int i = 0; i < candidates.Count; i++)
            {
                totalWeight += Mathf.Max(candidates[i].weight, 1);
            }
            if (totalWeight == 0)
            {
                return 0;
            }
            int pick = UnityEngine.Random.Range(0, totalWeight);
            for (int i = 0; i < candidates.Count; i++)
            {
                pick -= Mathf.Max(candidates[i].weight, 1);
                if (pick < 0)
                {
                    return Mathf.Max(WeightedPrefabs.FindIndex(x => x.id == candidates[i].id), 0);
                }
            }
            return 0;
        }

        public Dictionary<int, int> GetBuildingInfluenceTable(LegendaryBuildingType legendaryBuildingType)
        {
            return GetTables(legendaryBuildingType).building;
        }

        public Dictionary<int, int> GetMergedBuildingInfluenceTable(LegendaryBuildingType legendaryBuildingType)
        {
            return GetTables(legendaryBuildingType).mergedBuilding;
        }

        public Dictionary<int, int> GetFeatureInfluenceTable(LegendaryBuildingType legendaryBuildingType)
        {
            return GetTables(legendaryBuildingType).feature;
        }

        public Dictionary<int, int> GetBiomeInfluenceTable(LegendaryBuildingType legendaryBuildingType)
        {
            return GetTables(legendaryBuildingType).biome;
        }

        public Dictionary<int, bool> GetBuildingHighlightInfluenceTable(LegendaryBuildingType legendaryBuildingType)
        {
            return GetTables(legendaryBuildingType).buildingHighlight;
        }

        public Dictionary<int, bool> GetMergedBuildingHighlightInfluenceTable(LegendaryBuildingType legendaryBuildingType)
        {
            return GetTables(legendaryBuildingType).mergedBuildingHighlight;
        }

        public int GetInfluencePointsForBuilding(LegendaryBuildingType legendaryBuildingType, BuildingType buildingType)
        {
            return GetPoints(GetTables(legendaryBuildingType).building, (int)buildingType);
        }

        public int GetInfluencePointsForMergedBuilding(LegendaryBuildingType legendaryBuildingType, MergedBuildingType mergedBuildingType)
        {
            return GetPoints(GetTables(legendaryBuildingType).mergedBuilding, (int)mergedBuildingType);
        }

        public int GetInfluencePointsForMapFeature(LegendaryBuildingType legendaryBuildingType, HexCellFeature feature)
        {
            return GetPoints(GetTables(legendaryBuildingType).feature, (int)feature);
        }

        public int GetInfluencePointsForMapBiome(LegendaryBuildingType legendaryBuildingType, HexCellBiome biome)
        {
            return GetPoints(GetTables(legendaryBuildingType).biome, (int)biome);
        }

        public bool HasHighlightInfluencePointsForBuilding(LegendaryBuildingType legendaryBuildingType, BuildingType buildingType)
        {
            return IsHighlighted(GetTables(legendaryBuildingType).buildingHighlight, (int)buildingType);
        }

        public bool HasHighlightInfluencePointsForMergedBuilding(LegendaryBuildingType legendaryBuildingType, MergedBuildingType mergedBuildingType)
        {
            return IsHighlighted(GetTables(legendaryBuildingType).mergedBuildingHighlight, (int)mergedBuildingType);
        }

        public bool HasHighlightInfluencePointsForMapFeature(LegendaryBuildingType legendaryBuildingType, HexCellFeature feature)
        {
            return IsHighlighted(GetTables(legendaryBuildingType).featureHighlight, (int)feature);
        }

        public bool HasHighlightInfluencePointsForMapBiome(LegendaryBuildingType legendaryBuildingType, HexCellBiome biome)
        {
            return IsHighlighted(GetTables(legendaryBuildingType).biomeHighlight, (int)biome);
        }

        private static int GetPoints(Dictionary<int, int> table, int key)
        {
            return table.TryGetValue(key, out int points) ? points : 0;
        }

        private static bool IsHighlighted(Dictionary<int, bool> table, int key)
        {
            return table.TryGetValue(key, out bool highlight) && highlight;
        }

        private InfluenceTables GetTables(LegendaryBuildingType legendaryBuildingType)
        {
            if (baseTables == null)
            {
                baseTables = new InfluenceTables(null, buildingInfluences, mergedBuildingInfluences, featureInfluences, biomeInfluences);
            }
            LegendaryBuilding legendaryBuilding = GetLegendaryBuildingByType(legendaryBuildingType);
            if (legendaryBuilding == null)
            {
                return baseTables;
            }
            return legendaryBuilding.GetTables(baseTables);
        }
    }
}
