/*
 * Holds one prefab's pool of inactive instances and its size rules: minMaxRange.x is how many to
 * prefill and keep ready, and minMaxRange.y is the most the pool holds. Get and Put hand instances
 * out and take them back. When the pool falls below the minimum with refill set, or an instance
 * must be destroyed, the work is queued on Batcher behind a WaitForFixedUpdateBatchTask rather
 * than done at once.
 */
using System.Collections.Generic;
using UnityEngine;
using MyBox;

namespace TerraScape.Optimizations
{
    [System.Serializable]
    public class ObjectPoolConfig
    {
        public GameObject prefab;
        /// <summary>
        /// Inspector label rebuilt by UpdateValues; ObjectPool sorts entries by it.
        /// </summary>
        [ReadOnly] public string name = string.Empty;
        public Vector2Int minMaxRange = new Vector2Int(1, 10);
        public bool destroyAndCreateNew = false;
        public bool refill = true;
        private List<GameObject> pool;

        public ObjectPoolConfig() { }

        public ObjectPoolConfig(GameObject prefab, Vector2Int minMaxRange)
        {
            this.prefab = prefab;
            this.minMaxRange = minMaxRange;
        }

        public void Initialize()
        {
            // Creates minMaxRange.x instances, capped at minMaxRange.y because AddNewInstance
            // stops at capacity.
            pool = new List<GameObject>(minMaxRange.y);

            for (int i = 0; i < minMaxRange.x; i++)
                AddNewInstance();
        }

        public void UpdateValues()
        {
            if(prefab != null)
            {
                string addInfo = "";

                string hintText = "";

                if (destroyAndCreateNew)
                    hintText = "destroy&createNew";

                if (refill)
                {
                    if (!string.IsNullOrEmpty(hintText))
                        hintText += ", ";
                    hintText += "refill";
                }

                if (!string.IsNullOrEmpty(hintText))
                    hintText = "  ("+ hintText + ")";

                // Example: prefab Tree with range (2,5) and only refill set gives "Tree    |  Min:
                // 2, Max: 5  (refill)".
                name = addInfo + prefab.name + "    |  Min: " + minMaxRange.x.ToString() + ", Max: " + minMaxRange.y.ToString() + hintText;
            }
        }

        public GameObject Get()
        {
            // An empty pool creates an instance synchronously so Get still has one to return.
            if (pool.Count == 0)
                AddNewInstance();

            GameObject targetObj = pool[0];
            pool.RemoveAt(0);

            // Takes from the front of the list. With range (2,10) and two pooled, one Get leaves
            // one, which is below 2, so one deferred instance is queued; each Get queues at most
            // one.
            if (pool.Count < minMaxRange.x && refill)
                CreateNewInstanceAsBatch();

            targetObj.SetActive(true);
            return targetObj;
        }

        public void Put(GameObject gameObject)
        {
            if (destroyAndCreateNew)
            {
                DestroyInstanceAsBatch(gameObject);

                if(refill && pool.Count < minMaxRange.x)
                    CreateNewInstanceAsBatch();
            }
            else
            {
                // At capacity the returned object is destroyed instead of stored; otherwise only
                // its parent and active state change, and its transform values stay as they were.
                if (pool.Count >= minMaxRange.y)
                {
                    DestroyInstanceAsBatch(gameObject);
                    return;
                }

                pool.Add(gameObject);

                gameObject.transform.parent = ObjectPool.GetContainer();
                gameObject.SetActive(false);
            }
        }

        private void AddNewInstance()
        {
            // The capacity check also guards deferred refills, which may run after Put has already
            // filled the pool.
            if (pool.Count >= minMaxRange.y)
                return;

            pool.Add(Object.Instantiate(prefab, ObjectPool.GetContainer()));
            pool[pool.Count - 1].SetActive(false);
        }

        private void DestroyInstance(GameObject gameObject)
        {
            Object.Destroy(gameObject);
        }

        private void CreateNewInstanceAsBatch()
        {
            List<BatchTask> batchTasks = new List<BatchTask>();

            batchTasks.Add(new WaitForFixedUpdateBatchTask());
            batchTasks.Add(new BatchBasicTask(AddNewInstance, BatchOperation.BatchTaskType.WaitForFixedUpdate));

            Batcher.AddBatchOperation(new BatchOperation(batchTasks, null, BatchOperation.BatchOperationExecutionType.Coroutine));
        }

        private void DestroyInstanceAsBatch(GameObject gameObject)
        {
            // Deactivated and unparented at once so it leaves play immediately; the Destroy itself
            // runs later through Batcher.
            gameObject.SetActive(false);
            gameObject.transform.parent = null;

            List<BatchTask> batchTasks = new List<BatchTask>();

            batchTasks.Add(new WaitForFixedUpdateBatchTask());
            batchTasks.Add(new GameObjectBatchTask(DestroyInstance, gameObject, BatchOperation.BatchTaskType.WaitForFixedUpdate));

            Batcher.AddBatchOperation(new BatchOperation(batchTasks, null, BatchOperation.BatchOperationExecutionType.Coroutine));
        }
    }
}
