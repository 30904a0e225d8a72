/*
 * Holds the clusters for one grid chunk, or for a run of grouped chunks, and leaves placement to
 * an OptimizationBiomeSorter. The cluster list is passed by ref so the sorter can add or drop
 * clusters. Membership can be tested by position, through the chunk's cell hash codes, or by chunk
 * reference.
 */
using System.Collections.Generic;
using TerraScape.Map;
using UnityEngine;

namespace TerraScape.Optimizations
{
    public class OptimizationHexGridChunk : IOptimizationChunk
    {
        GameOptimizer gameOptimizer;
        HexGrid hexGrid;
        HexGridChunk chunk;
        List<IOptimizationCluster> clusters = new List<IOptimizationCluster>();
        IOptimizationSorter sorter;


        public OptimizationHexGridChunk(GameOptimizer gameOptimizer, HexGrid hexGrid, HexGridChunk hexGridChunk, CombineMethodType combineMethod, OptimizationGroupType type)
        {
            this.gameOptimizer = gameOptimizer;
            this.hexGrid = hexGrid;
            this.chunk = hexGridChunk;
            // The sorter is named from the group type and chunk number, e.g. "Transitions Chunk
            // #3".
            this.sorter = new OptimizationBiomeSorter(this.gameOptimizer, type, combineMethod, type.ToString() + " Chunk #" + chunk.chunkNumber);
        }

        public IOptimizationCluster Add(BatchEntityHelper batchEntityHelper)
        {
            return sorter.AddOrCreateCluster(ref clusters, batchEntityHelper);
        }

        public void Remove(BatchEntityHelper batchEntityHelper)
        {
            sorter.RemoveFromCluster(ref clusters, batchEntityHelper);
        }

        /// <summary>
        /// Checks only the chunk given at construction: it maps the position to a cell and asks
        /// that chunk whether it holds the cell's hash.
        /// </summary>
        public bool IsInChunk(Vector3 position)
        {
            int cellHash = hexGrid.GetCell(position).GetHashCode();
            return chunk.HasCellHashCode(cellHash);
        }

        public bool IsInChunk(HexGridChunk hexGridChunk)
        {
            if (chunk == hexGridChunk) return true;
            return false;
        }

        public void SetDisplayState(GroupDisplayState displayState)
        {
            for (int i = 0; i < clusters.Count; i++)
            {
                clusters[i].SetDisplayState(displayState);
            }
        }
    }
}
