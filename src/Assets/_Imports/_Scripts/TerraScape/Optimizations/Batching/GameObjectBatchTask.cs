/*
 * Batch work item holding one GameObject and a callback that takes it; Invoke passes the stored
 * object to the callback. The type defaults to WaitForFixedUpdate. With the parameterless
 * constructor the callback is null, so Invoke does nothing.
 */
using System;
using TerraScape.Optimizations;
using UnityEngine;

namespace TerraScape.Optimizations
{
    public class GameObjectBatchTask : BatchTask
    {
        private Action<GameObject> task;
        private GameObject gameObject;
        private BatchOperation.BatchTaskType type = BatchOperation.BatchTaskType.WaitForFixedUpdate;
        
        public GameObjectBatchTask(){}
        
        public GameObjectBatchTask(Action<GameObject> task, GameObject gameObject, BatchOperation.BatchTaskType type = BatchOperation.BatchTaskType.WaitForFixedUpdate)
        {
            this.task = task;
            this.gameObject = gameObject;
            this.type = type;
        }
        
        public override void Invoke()
        {
            task?.Invoke(gameObject);
        }

        public override BatchOperation.BatchTaskType GetBatchTaskType()
        {
            return type;
        }
    }
}
