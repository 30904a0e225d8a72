/*
 * Decides whether a mesh combine object belongs to a cluster, and adds a batch entity helper to a
 * matching cluster or a new one in the given list, or removes it from the list. The list is passed
 * by ref, so the sorter can append to or replace the caller's list.
 */
using System.Collections.Generic;

namespace TerraScape.Optimizations
{
    public interface IOptimizationSorter
    {
        bool IsCluster(IOptimizationCluster cluster, MeshCombineObject meshCombineObject);

        IOptimizationCluster AddOrCreateCluster(
            ref List<IOptimizationCluster> clusters,
            BatchEntityHelper batchEntityHelper
        );

        void RemoveFromCluster(
            ref List<IOptimizationCluster> clusters,
            BatchEntityHelper batchEntityHelper
        );
    }
} // namespace TerraScape.Optimizations
