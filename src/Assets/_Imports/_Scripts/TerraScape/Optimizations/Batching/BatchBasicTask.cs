using System;

namespace TerraScape.Optimizations
{
    /// <summary>
    /// This one is only a basic task that accepts parameterless methods and can not get external data
    /// </summary>
    public class BatchBasicTask : BatchTask
    {
        private Action task;
        private BatchOperation.BatchTaskType type = BatchOperation.BatchTaskType.WaitForFixedUpdate;
        
        public BatchBasicTask(){}
        
        public BatchBasicTask(Action task, BatchOperation.BatchTaskType type = BatchOperation.BatchTaskType.WaitForFixedUpdate)
        {
            this.task = task;
            this.type = type;
        }
        
        public override void Invoke()
        {
            task?.Invoke();
        }

        public override BatchOperation.BatchTaskType GetBatchTaskType()
        {
            return type;
        }
    }
}
