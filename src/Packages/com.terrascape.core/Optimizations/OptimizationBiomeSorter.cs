/*
 * Sorts batches of mesh objects into clusters that match on cell biome, neighbor biome and the
 * shared material hash of the batch's first mesh object. AddOrCreateCluster saves the batch's
 * biomes in fields and then scans the list with IsCluster. It adds the batch to the first non-full
 * match, or else builds a property-block cluster from the first renderer and appends it.
 * RemoveFromCluster uses the same biome and material test.
 */
using System.Collections.Generic;
using TerraScape.Configs;
using UnityEngine;

namespace TerraScape.Optimizations
{
    public class OptimizationBiomeSorter : IOptimizationSorter
    {
        GameOptimizer gameOptimizer;
        OptimizationGroupType groupType;
        CombineMethodType combineMethod;
        MaterialPropertyBlock materialPropertyBlock;
        /// <summary>
        /// AddOrCreateCluster and RemoveFromCluster set this and neighborBiome. IsCluster reads
        /// them instead of taking biomes as arguments, so a direct call compares against whichever
        /// batch was handled last.
        /// </summary>
        HexCellBiome cellBiome;
        HexCellBiome neighborBiome;
        string name = string.Empty;

        public OptimizationBiomeSorter(GameOptimizer gameOptimizer, OptimizationGroupType optimizationGroupType, CombineMethodType combineMethod, string name)
        {
            this.gameOptimizer = gameOptimizer;
            this.combineMethod = combineMethod;
            this.groupType = optimizationGroupType;
            this.name = name;
        }

        public IOptimizationCluster CreateCluster(HexCellBiome cellBiome, HexCellBiome neighborBiome, MaterialPropertyBlock materialPropertyBlock)
        {
            OptimizationPropertyBlocksCluster optimizationPropertyBlocksCluster = new OptimizationPropertyBlocksCluster(gameOptimizer, groupType, combineMethod, gameOptimizer.Parent);
            optimizationPropertyBlocksCluster.SetValues(cellBiome, neighborBiome, materialPropertyBlock);
            return optimizationPropertyBlocksCluster;
        }

        public bool IsCluster(IOptimizationCluster cluster, MeshCombineObject meshCombineObject)
        {
            OptimizationPropertyBlocksCluster clusterPropertyBlock = cluster as OptimizationPropertyBlocksCluster;

            if (!clusterPropertyBlock.IsFull && clusterPropertyBlock.HasTexturesByType(cellBiome, neighborBiome) && clusterPropertyBlock.HasSameMaterial(meshCombineObject.GetSharedMaterialHashCode))
            {
                return true;
            }
            return false;
        }

        public IOptimizationCluster AddOrCreateCluster(ref List<IOptimizationCluster> clusters, BatchEntityHelper batchEntityHelper)
        {
            // Only the first mesh object picks the material and property block, but the whole list
            // is added together.
            MeshCombineObject meshCombineObject = batchEntityHelper.MeshCombineObjects[0];
            cellBiome = batchEntityHelper.CellBiome;
            neighborBiome = batchEntityHelper.NeighborBiome;

            // The batch goes into the earliest cluster in list order that passes IsCluster.
            for (int i = 0; i < clusters.Count; i++)
            {
                if (IsCluster(clusters[i], meshCombineObject))
                {
                    clusters[i].AddMeshCombineObjects(batchEntityHelper.MeshCombineObjects);
                    return clusters[i];
                }
            }

            MeshRenderer renderer = meshCombineObject.MeshRenderer;
            // A fresh block is filled from the renderer, so the new cluster starts with that
            // renderer's per-instance properties.
            materialPropertyBlock = new MaterialPropertyBlock();
            renderer.GetPropertyBlock(materialPropertyBlock);

            IOptimizationCluster newCluster = CreateCluster(batchEntityHelper.CellBiome, batchEntityHelper.NeighborBiome, materialPropertyBlock);
            // The label uses the new cluster's Count plus one, read before any mesh objects are
            // added to it.
            newCluster.Initialize(name + " Cluster #" + (newCluster.Count + 1), renderer.sharedMaterial, 0);
            newCluster.AddMeshCombineObjects(batchEntityHelper.MeshCombineObjects);
            clusters.Add(newCluster);

            return newCluster;
        }

        public void RemoveFromCluster(ref List<IOptimizationCluster> clusters, BatchEntityHelper batchEntityHelper)
        {
            MeshCombineObject meshCombineObject = batchEntityHelper.MeshCombineObjects[0];
            cellBiome = batchEntityHelper.CellBiome;
            neighborBiome = batchEntityHelper.NeighborBiome;

            // This scan does not stop at the first match or skip full clusters. Every cluster that
            // matches the biomes and material gets the removal call.
            for (int i = 0; i < clusters.Count; i++)
            {
                OptimizationPropertyBlocksCluster clusterPropertyBlock = clusters[i] as OptimizationPropertyBlocksCluster;
                if (clusterPropertyBlock.HasTexturesByType(cellBiome, neighborBiome) && clusterPropertyBlock.HasSameMaterial(meshCombineObject.GetSharedMaterialHashCode))
                {
                    clusters[i].RemoveMeshCombineObejcts(batchEntityHelper.MeshCombineObjects);
                }
            }
        }
    }
}
