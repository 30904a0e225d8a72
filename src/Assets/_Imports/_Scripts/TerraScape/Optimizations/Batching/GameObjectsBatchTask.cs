/*
 * Batch work item holding two GameObjects and a two-argument callback. Invoke passes them in
 * constructor order, first then second. The type defaults to WaitForFixedUpdate. With the
 * parameterless constructor the callback stays null and Invoke does nothing.
 */
using System;
using TerraScape.Optimizations;
using UnityEngine;

namespace TerraScape.Optimizations
{
    public class GameObjectsBatchTask : BatchTask
    {
        private Action<GameObject, GameObject> task;
        private GameObject gameObject;
        private GameObject gameObject2;
        private BatchOperation.BatchTaskType type = BatchOperation.BatchTaskType.WaitForFixedUpdate;
        
        public GameObjectsBatchTask(){}
        
        public GameObjectsBatchTask(Action<GameObject, GameObject> task, GameObject gameObject, GameObject gameObject2, BatchOperation.BatchTaskType type = BatchOperation.BatchTaskType.WaitForFixedUpdate)
        {
            this.task = task;
            this.gameObject = gameObject;
            this.gameObject2 = gameObject2;
            this.type = type;
        }
        
        public override void Invoke()
        {
            task?.Invoke(gameObject, gameObject2);
        }

        public override BatchOperation.BatchTaskType GetBatchTaskType()
        {
            return type;
        }
    }
}
