/*
 * Runs queued BatchOperation objects a few at a time, spread over frames, through one coroutine on
 * a scene singleton. AddBatchOperation appends to the shared list and starts BatchRoutine only if
 * it is not already running. Each frame the routine starts up to ParallelBatches operations from
 * the front of the list and removes the finished ones, ending when the list is empty.
 * DestroyGameobject uses this queue to defer destroying an object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TerraScape.Optimizations
{
    /// <summary>
    /// Helper class for parallel batching.
    /// </summary>
    public class Batcher : MonoBehaviour
    {
        /// <summary>
        /// Falls back to a scene search when Awake has not run yet, and returns null if no Batcher
        /// exists, which AddBatchOperation treats as a silent no-op.
        /// </summary>
        public static Batcher Instance
        {
            get
            {
                if (instance == null)
                    instance = FindObjectOfType<Batcher>();

                return instance;
            }
        }

        public bool IsRunning => isBatching;
        public int ParallelBatches
        {
            get
            {
                return parallelBatchOperations;
            }
            set
            {
                parallelBatchOperations = value;
            }
        }

        [SerializeField] private int parallelBatchOperations = 3;
        private List<BatchOperation> batchOperations = new List<BatchOperation>();
        private static Batcher instance;
        private bool isBatching;

        private void Awake()
        {
            instance = this;
        }

        private void OnDestroy()
        {
            StopAllCoroutines();
        }

        public static void AddBatchOperation(BatchOperation batchOperation)
        {
            if (Instance == null)
                return;

            Instance.batchOperations.Add(batchOperation);

            // StartCoroutine runs BatchRoutine up to its first yield immediately, so isBatching is
            // already true for any further call in the same frame and no second routine starts.
            if (!Instance.isBatching)
                Instance.StartCoroutine(Instance.BatchRoutine());
        }

        IEnumerator BatchRoutine()
        {
            isBatching = true;

            while (batchOperations.Count > 0)
            {
                // Size of the window handled this frame: with 5 queued and a limit of 3, only
                // indices 0 to 2 are started and checked.
                int batchOperationsCount = batchOperations.Count > parallelBatchOperations ? parallelBatchOperations : batchOperations.Count;

                for (int i = 0; i < batchOperationsCount; i++)
                {
                    if (!batchOperations[i].Started)
                        batchOperations[i].Start();
                }

                // Walks backwards so RemoveAt does not shift entries not yet checked; slots freed
                // here let later operations enter the window on the next frame.
                for (int i = batchOperationsCount - 1; i >= 0; i--)
                {
                    if (batchOperations[i].IsDone)
                        batchOperations.RemoveAt(i);
                }

                yield return null;
            }

            isBatching = false;
        }

        public static void DestroyGameobject(GameObject gameObject)
        {
            // Hidden and unparented right away so it leaves the scene now, while Object.Destroy
            // runs later after the queued WaitForFixedUpdateBatchTask.
            gameObject.SetActive(false);
            gameObject.transform.parent = null;

            List<BatchTask> batchTasks = new List<BatchTask>();
            batchTasks.Add(new WaitForFixedUpdateBatchTask());
            batchTasks.Add(new GameObjectBatchTask(Object.Destroy, gameObject, BatchOperation.BatchTaskType.WaitForFixedUpdate));

            AddBatchOperation(new BatchOperation(batchTasks, null, BatchOperation.BatchOperationExecutionType.Coroutine));
        }
    }
}
