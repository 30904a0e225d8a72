/*
 * Holds the clusters for one hex cell and leaves the placing of objects into them to a sorter. The
 * sorter is chosen by combine method. The cluster list is owned here but passed by ref, so the
 * sorter can create or drop clusters in it. Subscribing to the cell's onPreview lets previews
 * switch every cluster between combined and original.
 */
using System.Collections.Generic;
using TerraScape.Map;
using UnityEngine;

namespace TerraScape.Optimizations
{
    public class OptimizationHexCellChunk : IOptimizationChunk
    {
        GameOptimizer gameOptimizer;
        HexGrid hexGrid;
        List<IOptimizationCluster> clusters = new List<IOptimizationCluster>();
        HexCell hexCell;
        CombineMethodType combineMethod;
        OptimizationGroupType optimizationGroupType;
        IOptimizationSorter sorter;
        public OptimizationHexCellChunk(GameOptimizer gameOptimizer, HexGrid hexGrid, HexCell cell, CombineMethodType combineMethod, OptimizationGroupType optimizationGroupType)
        {
            this.gameOptimizer = gameOptimizer;
            this.hexGrid = hexGrid;
            this.hexCell = cell;
            this.combineMethod = combineMethod;
            this.optimizationGroupType = optimizationGroupType;

            CreateSorter();

            // Connects the cell's preview event to this chunk's clusters for as long as the
            // subscription stands.
            hexCell.onPreview += OnPreview;
        }

        private void CreateSorter()
        {
            // Only the experimental property-block method uses the single-cluster sorter; every
            // other method uses the prop sorter. Both are named after the cell.
            if (combineMethod == CombineMethodType.MultiMaterialPropertyCombineExperimental)
            {
                sorter = new OptimizationSingleClusterSorter(gameOptimizer, optimizationGroupType, combineMethod, hexCell.name);
            }
            else
            {
                sorter = new OptimizationPropSorter(gameOptimizer, optimizationGroupType, combineMethod, hexCell.name);
            }
        }

        public IOptimizationCluster Add(BatchEntityHelper entityHelper)
        {
            return sorter.AddOrCreateCluster(ref clusters, entityHelper);
        }

        public void Remove(BatchEntityHelper entityHelper)
        {
            sorter.RemoveFromCluster(ref clusters, entityHelper);
        }

        /// <summary>
        /// Compares cell instances, so only a position that resolves to this exact cell counts.
        /// </summary>
        public bool IsInChunk(Vector3 position)
        {
            return hexCell == hexGrid.GetCell(position);
        }

        public void SetDisplayState(GroupDisplayState displayState)
        {
            for (int i = 0; i < clusters.Count; i++)
            {
                clusters[i].SetDisplayState(displayState);
            }
        }

        /// <summary>
        /// A preview on shows the combined meshes, a preview off shows the originals; a preview
        /// never turns the objects off.
        /// </summary>
        private void OnPreview(HexCell hexCell, bool state)
        {
            GroupDisplayState newState;

            if (state)
            {
                newState = GroupDisplayState.Combined;
            }
            else
            {
                newState = GroupDisplayState.Original;
            }

            SetDisplayState(newState);
        }
    }

}
