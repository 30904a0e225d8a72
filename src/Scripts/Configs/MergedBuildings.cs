using System;
using System.Collections.Generic;
using UnityEngine;

namespace TerraScape.Configs
{
    [Serializable]
    public class MergedBuildings
    {
        public List<MergedBuilding> mergedBuildings = new List<MergedBuilding>();
        public List<HexCellFeature> ValidBlockersForMBFormations = new List<HexCellFeature>();
        public float SpawnFeatureRewardDelaySec = 0.5f;
        public float SpawnFeatureRewardDelayStepSec = 0.1f;
        public Color DefaultColor = Color.white;
        public float MergeSfxVolumeScale = 1f;
        public string MergeNotificationLocaID;
        public string MetaRewardUnlockTooltipLocaID;

        [NonSerialized] private Dictionary<MergedBuildingType, MergedBuilding> mergedBuildingsByType;

        public void InitData()
        {
            mergedBuildingsByType = new Dictionary<MergedBuildingType, MergedBuilding>();
            foreach (MergedBuilding mergedBuilding in mergedBuildings)
            {
                mergedBuildingsByType[mergedBuilding.MergedBuildingType] = mergedBuilding;
            }
        }

        public MergedBuilding GetMergedBuildingByType(MergedBuildingType mergedBuildingType)
        {
            if (mergedBuildingsByType == null)
            {
                InitData();
            }
            return mergedBuildingsByType.TryGetValue(mergedBuildingType, out MergedBuilding mergedBuilding) ? mergedBuilding : null;
        }

        public List<MergedBuilding> GetAllMergedBuildings()
        {
            return mergedBuildings;
        }

        public WeightedMBPrefab? GetMergedBuildingVariant(MergedBuildingType mergedBuildingType, string variantID)
        {
            MergedBuilding mergedBuilding = GetMergedBuildingByType(mergedBuildingType);
            if (mergedBuilding != null)
            {
                foreach (WeightedMBPrefab weightedPrefab in mergedBuilding.WeightedPrefabs)
                {
                    if (weightedPrefab.id == variantID)
                    {
                        return weightedPrefab;
                    }
                }
            }
            return null;
        }
    }
}
