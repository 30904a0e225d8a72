/*
 * Base for queued work items: Invoke runs one, GetBatchTaskType gives its scheduling kind.
 */
namespace TerraScape.Optimizations
{
    public abstract class BatchTask
    {
        public abstract void Invoke();

        public abstract BatchOperation.BatchTaskType GetBatchTaskType();
    }
}
