using System;
using System.Collections.Generic;
using UnityEngine;

namespace TerraScape.Configs
{
    [Serializable]
    public class Entities
    {
        [Serializable]
        public class AmountSetting
        {
            public int qualityLevel;
            public int amount;
            public string LocaID;

            public bool IsQualityLevel(int level)
            {
                return qualityLevel == level;
            }
        }

        public List<EntityConfigData> entities = new List<EntityConfigData>();
        public EntityConfigData defaultConfigData = new EntityConfigData();
        public AmountSetting[] amountSettings = new AmountSetting[0];
        public List<GameObject> randomClickActionPrefabs = new List<GameObject>();
        public bool UpdateWhenNotVisible;
        public int CrowdMax = 5;
        public float CrowdMinRadius = 0.2f;
        public float CrowdMaxRadius = 0.6f;
        public float SpawnCooldown = 1f;
        public float RandomSpawnPickChance = 0.5f;
        public float EntityAntiClickTime = 0.5f;
        public float EntityClickDistance = 1f;
        public LayerMask TerrainMask;
        public bool CanClickOnEntity = true;

        [NonSerialized] private Dictionary<string, EntityConfigData> entitiesByID;
        [NonSerialized] private Dictionary<long, List<EntityConfigData>> entitiesByType;

        public EntityConfigData GetDefaultConfigData => defaultConfigData;

        public void CreateCache()
        {
            entitiesByID = new Dictionary<string, EntityConfigData>();
            entitiesByType = new Dictionary<long, List<EntityConfigData>>();
            foreach (EntityConfigData entity in entities)
            {
                if (!string.IsNullOrEmpty(entity.ID))
                {
                    entitiesByID[entity.ID] = entity;
                }
                long key = GetTypeKey(entity.typeID, entity.category, entity.isAnimal);
                if (!entitiesByType.TryGetValue(key, out List<EntityConfigData> list))
                {
                    list = new List<EntityConfigData>();
                    entitiesByType.Add(key, list);
                }
                list.Add(entity);
            }
        }

        public AmountSetting[] GetAmountQualitySettings()
        {
            return amountSettings;
        }

        public int GetAmountByQualityLevel(int qualityLevel)
        {
            for (int i = 0; i < amountSettings.Length; i++)
            {
                if (amountSettings[i].IsQualityLevel(qualityLevel))
                {
                    return amountSettings[i].amount;
                }
            }
            return 0;
        }

        public EntityConfigData GetEntityConfigDataByID(int typeID, int category, bool isAnimal)
        {
            if (entitiesByType == null)
            {
                CreateCache();
            }
            if (entitiesByType.TryGetValue(GetTypeKey(typeID, category, isAnimal), out List<EntityConfigData> list) && list.Count > 0)
            {
                return list[UnityEngine.Random.Range(0, list.Count)];
            }
            return defaultConfigData;
        }

        public EntityConfigData GetGlobalEntityByID(string id)
        {
            if (entitiesByID == null)
            {
                CreateCache();
            }
            return !string.IsNullOrEmpty(id) && entitiesByID.TryGetValue(id, out EntityConfigData entity) ? entity : defaultConfigData;
        }

        public void PlayerRandomEntityClickAction(Vector3 position)
        {
            if (randomClickActionPrefabs.Count == 0)
            {
                return;
            }
            GameObject clickAction = randomClickActionPrefabs[UnityEngine.Random.Range(0, randomClickActionPrefabs.Count)];
            if (clickAction != null)
            {
                UnityEngine.Object.Instantiate(clickAction, position, Quaternion.identity);
            }
        }

        private static long GetTypeKey(int typeID, int category, bool isAnimal)
        {
            return ((long)category << 33) | ((isAnimal ? 1L : 0L) << 32) | (uint)typeID;
        }
    }
}
