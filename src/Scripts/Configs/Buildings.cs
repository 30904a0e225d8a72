using System;
using System.Collections.Generic;
using UnityEngine;

namespace TerraScape.Configs
{
    [Serializable]
    public class Buildings
    {
        public List<Building> buildings = new List<Building>();
        public List<BuildingValuePoints> buildingValuePoints = new List<BuildingValuePoints>();
        public int KeepBuildingRange = 1;
        public float silverQualityFactor = 0.5f;
        public float diamondQualityFactor = 1.5f;
        public float LegendarySpawnFeatureRewardDelaySec = 0.5f;
        public float LegendarySpawnFeatureRewardDelayStepSec = 0.1f;
        public HexCellBiome DemolitionBiomeType;
        public GameObject DemolitionVfx;
        public GameObject OtherPlayerBuildVfx;
        public float FocusZoomLevel = 0.5f;
        public float AnimationAudioDistance = 30f;
        public Vector2 AnimationStartDelay = new Vector2(0f, 0.2f);
        public AudioClip BuildSfx;
        public AudioClip BuildSfxDenied;
        public float BuildSfxVolumeScale = 1f;
        public AudioClip UpgradeSfx;
        public float UpgradeSfxVolumeScale = 1f;
        public Sprite UpgradeIcon;
        public string UpgradeLoca;
        public string MetaRewardUnlockTooltipLocaID;

        [NonSerialized] private Dictionary<BuildingType, Building> buildingsByType;

        public void InitData()
        {
            buildingsByType = new Dictionary<BuildingType, Building>();
            foreach (Building building in buildings)
            {
                buildingsByType[building.BuildingType] = building;
            }
        }

        public Building GetBuildingByType(BuildingType buildingType)
        {
            if (buildingsByType == null)
            {
                InitData();
            }
            return buildingsByType.TryGetValue(buildingType, out Building building) ? building : null;
        }

        public Building GetBuildingByName(string buildingName)
        {
            return buildings.Find(x => string.Equals(x.BuildingName, buildingName, StringComparison.OrdinalIgnoreCase)
                || string.Equals(x.BuildingType.ToString(), buildingName, StringComparison.OrdinalIgnoreCase));
        }

        public LegendaryBuilding GetLegendaryBuildingByType(BuildingType buildingType, LegendaryBuildingType legendaryBuildingType)
        {
            Building building = GetBuildingByType(buildingType);
            return building != null ? building.GetLegendaryBuildingByType(legendaryBuildingType) : null;
        }

        public Building[] GetAllBuildings()
        {
            return buildings.ToArray();
        }

        public List<Building> GetAllBuildingsExceptKeep()
        {
            return buildings.FindAll(x => x.BuildingType != BuildingType.Keep);
        }

        public List<Building> GetAllBuildingsExceptKeepWithoutDeck()
        {
            return buildings.FindAll(x => x.BuildingType != BuildingType.Keep && x.MainBuildingInDeck == DeckType.None);
        }

        public List<Building> GetAllSandboxBuildings()
        {
            return GetAllBuildingsExceptKeep();
        }

        public List<Building> GetBuildingsByDeckType(DeckType deckType)
        {
            return buildings.FindAll(x => x.BuildingType != BuildingType.Keep && x.MainBuildingInDeck == deckType);
        }

        public Building.WeightedPrefab GetBuildingVariant(BuildingType buildingType, BuildingVariant variant)
        {
            Building building = GetBuildingByType(buildingType);
            if (building == null || building.WeightedPrefabs.Count == 0)
            {
                return new Building.WeightedPrefab();
            }
            int index = building.WeightedPrefabs.FindIndex(x => x.buildingVariant == variant);
            return building.WeightedPrefabs[Mathf.Max(index, 0)];
        }

        public Building.WeightedPrefab? GetBuildingVariantByID(BuildingType buildingType, string variantID)
        {
            Building building = GetBuildingByType(buildingType);
            if (building != null)
            {
                foreach (Building.WeightedPrefab weightedPrefab in building.WeightedPrefabs)
                {
                    if (weightedPrefab.id == variantID)
                    {
                        return weightedPrefab;
                    }
                }
            }
            return null;
        }

        public int GetPointsByBuildingValue(BuildingValue buildingValue)
        {
            foreach (BuildingValuePoints valuePoints in buildingValuePoints)
            {
                if (valuePoints.buildingValue == buildingValue)
                {
                    return valuePoints.points;
                }
            }
            return 0;
        }

        public PointsQuality GetPointsQuality(int points, int qualityPoints)
        {
            if (points <= 0)
            {
                return PointsQuality.Neutral;
            }
            if (points >= Mathf.CeilToInt(qualityPoints * diamondQualityFactor))
            {
                return PointsQuality.Diamond;
            }
            if (points >= qualityPoints)
            {
                return PointsQuality.Gold;
            }
            if (points >= Mathf.CeilToInt(qualityPoints * silverQualityFactor))
            {
                return PointsQuality.Silver;
            }
            return PointsQuality.Bronze;
        }
    }
}
