/*
 * Runs a list of BatchTask objects one at a time. It can run them as a coroutine on the Batcher
 * singleton or as a chain of async steps. Before each task it waits according to that task's type,
 * then invokes it, advances index and updates Progress. Once index reaches targetCount it calls
 * onComplete. Restart resets the position, bumps runId so a pending async step drops out, and
 * stops a running coroutine before calling Start again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using TerraScape.Utilities;
using Unity.Collections;
using UnityEngine;

namespace TerraScape.Optimizations
{
    [Serializable]
    public class BatchOperation
    {
        public enum BatchTaskType
        {
            Immediate,
            WaitForUpdate,
            WaitForFixedUpdate
        }
        
        public enum BatchOperationExecutionType
        {
            Coroutine,
            Async,
            Induvidual_NOTSUPORTEDYET
        }
        
        private BatchOperationExecutionType batchOperationExecutionType;
        private List<BatchTask> batchTasks;
        private Action onComplete;
        /// <summary>
        /// Position of the next task to run; InsertNewAtCurrentIndex also inserts here.
        /// </summary>
        private int index;
        /// <summary>
        /// Copied from the list count at construction and only grown by InsertNewAtCurrentIndex, so
        /// tasks added to the list by other means are not counted.
        /// </summary>
        private int targetCount;
        private Coroutine coroutine;
        /// <summary>
        /// Each async step captures this value and abandons itself after its delay if Restart has
        /// changed it.
        /// </summary>
        private int runId;

        private BatchTaskType type = BatchTaskType.WaitForUpdate;
        public BatchTaskType Type => type;
        
        /// <summary>
        /// 0-1
        /// </summary>
        public float Progress { get; private set; }

        /// <summary>
        /// Both run paths set Progress to exactly 1f on completion, so this equality check holds.
        /// </summary>
        public bool IsDone => Progress == 1;

        // for the cases when the batch operation does not have a coroutine or async task. Like single task class.
        public bool Started { get; private set; }

        public BatchOperation(){}
        
        public BatchOperation(List<BatchTask> batchTasks, Action onComplete = null, BatchOperationExecutionType batchOperationExecutionType = BatchOperationExecutionType.Coroutine)
        {
            this.batchTasks = batchTasks;
            this.onComplete = onComplete;
            this.batchOperationExecutionType = batchOperationExecutionType;
            
            targetCount = this.batchTasks.Count;
        }

        /// <summary>
        /// The inserted task runs next, ahead of the task that held this slot; e.g. at index 2 of
        /// 5, the new task becomes task 2 and targetCount becomes 6.
        /// </summary>
        public void InsertNewAtCurrentIndex(BatchTask batchTask)
        {
            batchTasks.Insert(index, batchTask);
            targetCount++;
        }
        
        public void Start()
        {
            Started = true;
            
            switch (batchOperationExecutionType)
            {
                case BatchOperationExecutionType.Coroutine:
                    StartBatchRoutine();
                    break;
                case BatchOperationExecutionType.Async:
                    StartAsync();
                    break;
                case BatchOperationExecutionType.Induvidual_NOTSUPORTEDYET:

                    break;
            }
        }

        /// <summary>
        /// Restart the same batch operation.
        /// </summary>
        public bool Restart()
        {
            if(Batcher.Instance == null)
                return false;
            
            index = 0;
            Progress = 0f;
            runId++;
            
            // if previous batch is still waiting or progressing.
            if (coroutine != null)
                Batcher.Instance.StopCoroutine(coroutine);
            
            Start();
            
            return true;
        }

        private void StartAsync()
        {
            TaskHelper.WaitOrCancel(OptimizeAsync());
        }
        
        private async Task OptimizeAsync()
        {
            // Captured before the await so a Restart during the delay can be detected below.
            int run = runId;
            if (index >= targetCount)
            {
                // An empty list, or a run already past the end, completes at once without waiting.
                Progress = 1f;
                onComplete?.Invoke();
                return;
            }

            // WaitForUpdate and WaitForFixedUpdate both map to the same roughly 0.033 second delay
            // here; only Immediate tasks skip it.
            if (batchTasks[index].GetBatchTaskType() != BatchTaskType.Immediate)
                await TaskHelper.WaitOrCancel(TaskHelper.DelayTask(0.033f));
            
            if (run != runId)
                return;
            
            batchTasks[index].Invoke();

            index++;
            // E.g. after the third of four tasks, 3 / 4 gives 0.75.
            Progress = (float)index / targetCount;
            
            if (index < targetCount)
            {
                // Not awaited: each step starts the next, so the chain continues after this method
                // returns.
                OptimizeAsync();
            }
            else
            {
                onComplete?.Invoke();
                Progress = 1f;
            }
        }

        private void StartBatchRoutine()
        {
            coroutine = Batcher.Instance.StartCoroutine(BatchRoutine());
        }

        // StopCoroutine by default stops the coroutine even if it is still waiting.
        private IEnumerator BatchRoutine()
        {
            // Immediate tasks fall through the switch without yielding, so consecutive Immediate
            // tasks run in the same frame.
            while (Progress < 1f && index < targetCount)
            {
                switch (batchTasks[index].GetBatchTaskType())
                {
                    case BatchOperation.BatchTaskType.WaitForFixedUpdate:
                        yield return new WaitForFixedUpdate();
                        break;
                
                    case BatchOperation.BatchTaskType.WaitForUpdate:
                        yield return null;
                        break;
                }
                
                batchTasks[index].Invoke();

                index++;
                Progress = (float)index / targetCount;
            }
            
            // With no tasks the loop never runs, so onComplete fires straight away.
            Progress = 1f;
            onComplete?.Invoke();
        }
    }
}
