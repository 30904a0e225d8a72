/*
 * Batch entry whose Invoke is empty and whose type is always WaitForFixedUpdate, so it contributes
 * only its scheduling kind.
 */
using TerraScape.Optimizations;

namespace TerraScape.Optimizations
{
    public class WaitForFixedUpdateBatchTask : BatchTask
    {
        public override void Invoke()
        {
            
        }

        public override BatchOperation.BatchTaskType GetBatchTaskType()
        {
            return BatchOperation.BatchTaskType.WaitForFixedUpdate;
        }
    }
}
