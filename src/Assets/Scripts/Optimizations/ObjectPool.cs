/*
 * Keeps pools of inactive instances keyed by prefab, so that spawning and despawning reuse objects
 * instead of creating and destroying them. Awake builds the prefab-to-config dictionary from the
 * inspector list. Spawn takes an instance from the matching ObjectPoolConfig, and creates a new
 * pool on the fly when isDynamic is set. The Despawn methods return an object to its pool, or
 * destroy it when no pool matches. OnValidate adds editor helpers that turn dropped prefabs into
 * pool entries and sort the list.
 */
using TerraScape.Configs;
using System.Collections.Generic;
using UnityEngine;

namespace TerraScape.Optimizations
{
    public class ObjectPool : MonoBehaviour
    {
        /// <summary>
        /// Found by scene search if accessed before Awake; the static methods dereference it
        /// without a null check, so a scene calling them needs an ObjectPool.
        /// </summary>
        public static ObjectPool Instance
        {
            get
            {
                if (instance == null)
                    instance = FindObjectOfType<ObjectPool>();

                return instance;
            }
        }

        [Header("Base Settings")]
        [SerializeField] private bool isDynamic = true;
        [Header("Pool")]
        [SerializeField] private List<ObjectPoolConfig> objectPoolConfigs = new List<ObjectPoolConfig>();
        [Header("Helper")]
        [SerializeField] private bool sortByName = false;
        [SerializeField] private List<GameObject> toAddGameObjects = new List<GameObject>();

        private Dictionary<GameObject, ObjectPoolConfig> pools = new Dictionary<GameObject, ObjectPoolConfig>();
        private GameOptimizer gameOptimizer;
        private static ObjectPool instance;

        private void Awake()
        {
            instance = this;
            gameOptimizer = GetComponent<GameOptimizer>();
            Initialize();
        }

        /// <summary>
        /// Editor refresh: relabels every entry, turns each toAddGameObjects prefab into a new
        /// config with range (1,1), and runs a one-shot sort.
        /// </summary>
        private void OnValidate()
        {
            for (int i = 0; i < objectPoolConfigs.Count; i++)
                objectPoolConfigs[i].UpdateValues();

            if (toAddGameObjects.Count > 0)
            {
                for (int i = 0; i < toAddGameObjects.Count; i++)
                {
                    bool alreadyPoolExisting = false;
                    for (int o = 0; o < objectPoolConfigs.Count; o++)
                    {
                        // Duplicates are skipped with a warning because Initialize would fail when
                        // adding the same prefab key twice to the dictionary.
                        if (objectPoolConfigs[o].prefab == toAddGameObjects[i])
                        {
                            Debug.LogWarning("Pool already exists for this object:" + toAddGameObjects[i].name);
                            alreadyPoolExisting = true;
                            break;
                        }
                    }

                    if (!alreadyPoolExisting)
                        objectPoolConfigs.Add(new ObjectPoolConfig(toAddGameObjects[i], new Vector2Int(1, 1)));
                }
                toAddGameObjects.Clear();
            }

            if (sortByName)
            {
                // Acts as a button: ticking it sorts once by the generated label, which starts
                // with the prefab name, then unticks itself.
                sortByName = false;
                objectPoolConfigs.Sort(delegate (ObjectPoolConfig x, ObjectPoolConfig y)
                {
                    return string.Compare(x.name, y.name);
                });
            }
        }

        private void Initialize()
        {
            for (int i = 0; i < objectPoolConfigs.Count; i++)
            {
                objectPoolConfigs[i].Initialize();
                // Each prefab may appear in only one config; a duplicate key makes Dictionary.Add
                // throw here and stops the remaining pools from being registered.
                pools.Add(objectPoolConfigs[i].prefab, objectPoolConfigs[i]);
            }
        }

        public static ObjectPoolConfig GetPool(GameObject prefab)
        {
            if (Instance.pools.TryGetValue(prefab, out ObjectPoolConfig config))
                return config;

            return null;
        }

        /// <summary>
        /// Linear scan that returns the first pool whose prefab name matches, or null.
        /// </summary>
        public static ObjectPoolConfig GetPoolByPrefabName(string name)
        {
            foreach (KeyValuePair<GameObject, ObjectPoolConfig> item in Instance.pools)
            {
                if (item.Value.prefab.name == name)
                    return item.Value;
            }
            return null;
        }

        public static GameObject Spawn(GameObject prefab)
        {
            if (Instance.pools.TryGetValue(prefab, out ObjectPoolConfig config))
                return config.Get();


            // With isDynamic, an unknown prefab gets a new pool of range (1,1). Initialize makes
            // one instance, which Get hands out, and refill then queues a replacement. Later
            // Despawn calls for this prefab reuse the pool.
            if (instance.isDynamic)
            {
                ObjectPoolConfig poolConfig = new ObjectPoolConfig(prefab, new Vector2Int(1, 1));
                poolConfig.Initialize();
                instance.pools.Add(prefab, poolConfig);
                return poolConfig.Get();
            }

            return null;
        }

        public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
        {
            GameObject spawnedObject = Spawn(prefab);

            spawnedObject.transform.position = position;
            spawnedObject.transform.rotation = rotation;

            return spawnedObject;
        }

        /// <summary>
        /// Position and rotation are set before parenting; assigning transform.parent keeps world
        /// values, so the object stays where it was placed.
        /// </summary>
        public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation, Transform parent)
        {
            GameObject spawnedObject = Spawn(prefab);

            spawnedObject.transform.position = position;
            spawnedObject.transform.rotation = rotation;
            spawnedObject.transform.parent = parent;

            return spawnedObject;
        }

        /// <summary>
        /// Resolves the prefab from the building config by type, weighted prefab index and seasonal
        /// event; arguments that differ from those used at spawn can hit another pool or Destroy.
        /// </summary>
        public static void DespawnBuildingByType(GameObject despawnedBuilding, BuildingType buildingType, int index = 0, SeasonalEventType currentSeasonalEventType = SeasonalEventType.None)
        {
            GameObject prefab = Configurations._configs.buildings.GetBuildingByType(buildingType).GetWeightedPrefabByIndex(index).GetPrefab(currentSeasonalEventType);

            if (Instance.pools.TryGetValue(prefab, out ObjectPoolConfig config))
                config.Put(despawnedBuilding);
            else
                Destroy(despawnedBuilding);
        }

        public static void DespawnExtraCardByType(GameObject despawnedBuilding, ExtraCardType extraCardType, bool isPreview = false)
        {
            ExtraCard card = Configurations._configs.extraCards.GetExtraByType(extraCardType);
            // The preview flag picks PreviewPrefab, which keys a separate pool from Prefab.
            GameObject prefab = !isPreview ? card.Prefab : card.PreviewPrefab;

            if (Instance.pools.TryGetValue(prefab, out ObjectPoolConfig config))
                config.Put(despawnedBuilding);
            else
                Destroy(despawnedBuilding);
        }

        public static void Despawn(GameObject prefab, GameObject despawnObject)
        {
            if (Instance.pools.TryGetValue(prefab, out ObjectPoolConfig config))
                config.Put(despawnObject);
            else
                Destroy(despawnObject);
        }

        /// <summary>
        /// Returns the object to the first pool whose prefab name matches, or destroys it when none
        /// does.
        /// </summary>
        public static void DespawnByName(string prefabName, GameObject despawnObject)
        {
            foreach (KeyValuePair<GameObject, ObjectPoolConfig> item in instance.pools)
            {
                if (item.Value.prefab.name == prefabName)
                {
                    item.Value.Put(despawnObject);
                    return;
                }
            }

            Destroy(despawnObject);
        }

        /// <summary>
        /// Parent transform for inactive pooled instances, used by ObjectPoolConfig.
        /// </summary>
        public static Transform GetContainer()
        {
            return Instance.transform;
        }
    }
}
