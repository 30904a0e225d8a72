using System;
using System.Collections.Generic;
using UnityEngine;

namespace TerraScape.Configs
{
    [Serializable]
    public class MapFeatures
    {
        public List<MapFeature> features = new List<MapFeature>();
        public GameObject SpawnFeatureVfx;
        public GameObject RemoveFeatureVfx;
        public GameObject ChangeBiomeVfx;
        public string MetaRewardUnlockTooltipLocaID;

        [NonSerialized] private Dictionary<HexCellFeature, MapFeature> featuresByType;

        public void InitData()
        {
            featuresByType = new Dictionary<HexCellFeature, MapFeature>();
            foreach (MapFeature feature in features)
            {
                featuresByType[feature.FeatureType] = feature;
            }
        }

        public List<MapFeature> GetAllMapFeatures()
        {
            return features;
        }

        public MapFeature GetMapFeatureByType(HexCellFeature featureType)
        {
            if (featuresByType == null)
            {
                InitData();
            }
            return featuresByType.TryGetValue(featureType, out MapFeature feature) ? feature : null;
        }

        public MapFeatureVariant GetMapFeatureVariantByID(HexCellFeature featureType, string variantID)
        {
            MapFeature feature = GetMapFeatureByType(featureType);
            if (feature == null)
            {
                return null;
            }
            return feature.variants.Find(x => x.id == variantID);
        }

        public Dictionary<int, List<MapFeature>> GetSpawnableFeaturesTypesForBiomeAndBlocker(HexCellBiome biome, HexCellFeature blocker)
        {
            Dictionary<int, List<MapFeature>> result = new Dictionary<int, List<MapFeature>>();
            foreach (MapFeature feature in features)
            {
                if (feature.CanSpawnOn(biome, blocker))
                {
                    if (!result.TryGetValue(feature.spawnPriority, out List<MapFeature> list))
                    {
                        list = new List<MapFeature>();
                        result.Add(feature.spawnPriority, list);
                    }
                    list.Add(feature);
                }
            }
            return result;
        }
    }
}
