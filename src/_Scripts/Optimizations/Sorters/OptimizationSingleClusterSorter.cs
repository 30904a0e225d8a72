/*
 * Keeps every batch entity in one shared cluster. The first add creates an
 * OptimizationHexCellCluster under the optimizer's Parent and stores it in clusters[0]. Later adds
 * append their mesh combine objects to that entry, and removals take them back out of it.
 */
using System.Collections.Generic;
using UnityEngine;
using TerraScape.Configs;

namespace TerraScape.Optimizations
{
    public class OptimizationSingleClusterSorter : IOptimizationSorter
    {
        private GameOptimizer gameOptimizer;
        private OptimizationGroupType groupType;
        private CombineMethodType combineMethod;

        private string name = string.Empty;

        public OptimizationSingleClusterSorter(GameOptimizer gameOptimizer, OptimizationGroupType optimizationGroupType, CombineMethodType combineMethode, string name)
        {
            this.gameOptimizer = gameOptimizer;
            groupType = optimizationGroupType;
            combineMethod = combineMethode;

            this.name = name;
        }

        public IOptimizationCluster AddOrCreateCluster(ref List<IOptimizationCluster> clusters, BatchEntityHelper batchEntityHelper)
        {
            // A null or empty list is replaced through the ref parameter, so afterwards the
            // caller's list holds the new cluster.
            if (clusters == null || clusters.Count == 0)
            {
                clusters = new List<IOptimizationCluster>();
                clusters.Add(new OptimizationHexCellCluster(gameOptimizer, groupType, combineMethod, gameOptimizer.Parent));
                // The cluster's material comes from the first mesh combine object of the entity
                // that caused its creation, so that list must not be empty.
                clusters[0].Initialize(name + " Cluster", batchEntityHelper.MeshCombineObjects[0].MeshRenderer.sharedMaterial, 0);
            }

            clusters[0].AddMeshCombineObjects(batchEntityHelper.MeshCombineObjects);
            return clusters[0];
        }

        /// <summary>
        /// Every cluster matches every object here, whatever is passed in.
        /// </summary>
        public bool IsCluster(IOptimizationCluster cluster, MeshCombineObject meshCombineObject)
        {
            return true;
        }

        public void RemoveFromCluster(ref List<IOptimizationCluster> clusters, BatchEntityHelper batchEntityHelper)
        {
            // Removing from a missing or empty list does nothing and does not throw.
            if (clusters == null || clusters.Count == 0) return;

            clusters[0].RemoveMeshCombineObejcts(batchEntityHelper.MeshCombineObjects);
        }
    }
}
