/*
 * Sorts batches of mesh-combine objects into OptimizationHexCellCluster instances, keyed by the
 * first object's shared material hash and LOD count. AddOrCreateCluster adds the whole batch to
 * the first existing cluster that matches and is not full; otherwise it creates, initializes and
 * appends a new cluster. RemoveFromCluster uses the same key but skips the fullness check.
 */
using UnityEngine;
using TerraScape.Utilities;
using TerraScape.Configs;

namespace TerraScape.Optimizations
{
    public class OptimizationPropSorter : IOptimizationSorter
    {
        private GameOptimizer gameOptimizer;
        private OptimizationGroupType groupType;
        private CombineMethodType combineMethod;

        private string name = string.Empty;

        public OptimizationPropSorter(GameOptimizer gameOptimizer, OptimizationGroupType optimizationGroupType, CombineMethodType combineMethode, string name)
        {
            this.gameOptimizer = gameOptimizer;
            groupType = optimizationGroupType;
            combineMethod = combineMethode;

            this.name = name;
        }

        public IOptimizationCluster AddOrCreateCluster(ref System.Collections.Generic.List<IOptimizationCluster> clusters, BatchEntityHelper batchEntityHelper)
        {
            // Only the first object of the batch is tested, and the rest follow it into the same
            // cluster unchecked.
            var firstMeshCombineObjects = batchEntityHelper.MeshCombineObjects[0];

            for (int i = 0; i < clusters.Count; i++)
            {
                if (IsCluster(clusters[i], firstMeshCombineObjects))
                {
                    clusters[i].AddMeshCombineObjects(batchEntityHelper.MeshCombineObjects);
                    return clusters[i];
                }
            }

            var firstMeshRenderer = firstMeshCombineObjects.MeshRenderer;

            var cluster = new OptimizationHexCellCluster(gameOptimizer, groupType, combineMethod, gameOptimizer.Parent);
            // With two clusters already in the list, the label gets "Cluster#3" followed by the
            // material name. The LOD count comes from the first object, so later IsCluster checks
            // compare against it.
            cluster.Initialize(name + " Cluster#" + (clusters.Count + 1).ToString() + " " + firstMeshRenderer.sharedMaterial.name, firstMeshRenderer.sharedMaterial, firstMeshCombineObjects.LodCount);

            cluster.AddMeshCombineObjects(batchEntityHelper.MeshCombineObjects);
            clusters.Add(cluster);

            return cluster;
        }

        public bool IsCluster(IOptimizationCluster cluster, MeshCombineObject meshCombineObject)
        {
            return cluster.HasSameMaterial(meshCombineObject.GetSharedMaterialHashCode) && cluster.LodCount == meshCombineObject.LodCount && !cluster.IsFull;
        }

        public void RemoveFromCluster(ref System.Collections.Generic.List<IOptimizationCluster> clusters, BatchEntityHelper batchEntityHelper)
        {
            var firstMeshCombineObjects = batchEntityHelper.MeshCombineObjects[0];

            for (int i = 0; i < clusters.Count; i++)
            {
                // Every matching cluster gets the removal call, since there is no break and full
                // clusters are included.
                if (clusters[i].HasSameMaterial(firstMeshCombineObjects.GetSharedMaterialHashCode) && clusters[i].LodCount == firstMeshCombineObjects.LodCount)
                {
                    clusters[i].RemoveMeshCombineObejcts(batchEntityHelper.MeshCombineObjects);
                }
            }
        }
    }
}
