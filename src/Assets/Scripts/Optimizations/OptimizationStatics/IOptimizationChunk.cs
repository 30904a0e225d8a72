/*
 * A spatial region that tests whether a position lies inside it, adds and removes batch entity
 * helpers, and sets a display state. Add returns the cluster that the helper was placed in.
 */
using UnityEngine;

namespace TerraScape.Optimizations
{
    public interface IOptimizationChunk
    {
        bool IsInChunk(Vector3 position);

        IOptimizationCluster Add(BatchEntityHelper entityHelper);

        void Remove(BatchEntityHelper entityHelper);

        void SetDisplayState(GroupDisplayState displayState);
    }
} // namespace TerraScape.Optimizations
