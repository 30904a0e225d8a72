using System;
using System.Collections.Generic;
using UnityEngine;

namespace TerraScape.Configs
{
    [Serializable]
    public struct WeightedMBPrefab
    {
        public string id;
        public int weight;
        public GameObject prefab;
        public List<Building.SeasonalPrefab> seasonalPrefabs;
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
}
