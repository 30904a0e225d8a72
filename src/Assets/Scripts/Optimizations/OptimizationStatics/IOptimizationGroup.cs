/*
 * A typed optimization group that can be toggled active, adds and removes batch entity helpers,
 * returns the cluster an added helper joins, and sets a display state.
 */
namespace TerraScape.Optimizations
{
    public interface IOptimizationGroup
    {
        bool IsActive { get; set; }

        bool IsType(OptimizationGroupType type);
        IOptimizationCluster AddObject(BatchEntityHelper batchEntityHelper);
        void RemoveObject(BatchEntityHelper batchEntityHelper);
        void SetDisplayState(GroupDisplayState displayState);
    }
} // namespace TerraScape.Optimizations
