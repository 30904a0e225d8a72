/*
 * Routes objects to one optimization chunk per hex cell. Construction creates an
 * OptimizationHexCellChunk for every grid cell, keyed by the cell's hash code. Add and remove use
 * the object's assigned HexCell and fall back to the cell at its position when none is set.
 * Display changes go to every cell's chunk.
 */
using System.Collections.Generic;
using TerraScape.Map;
using UnityEngine;

namespace TerraScape.Optimizations
{
    public class OptimizationGroupHexCell : IOptimizationGroup
    {
        HexGrid hexgrid;
        Dictionary<int, IOptimizationChunk> chunks = new Dictionary<int, IOptimizationChunk>();
        GameOptimizer gameOptimizer;
        OptimizationGroupType optimizationGroupType;
        public bool IsActive { get; set; }

        CombineMethodType combineMethod;

        public OptimizationGroupHexCell(GameOptimizer gameOptimizer, HexGrid hexgrid, CombineMethodType combineMethod, OptimizationGroupType optimizationGroupType)
        {
            this.gameOptimizer = gameOptimizer;

            this.hexgrid = hexgrid;
            this.optimizationGroupType = optimizationGroupType;
            this.combineMethod = combineMethod;
            Initialize();
        }

        private void Initialize()
        {
            HexCell[] cells = hexgrid.cells;

            for (int i = 0; i < cells.Length; i++)
            {
                // Lookups later use the same GetHashCode, so a cell's hash must not change after
                // this point, and two cells sharing a hash would make Add throw.
                chunks.Add(cells[i].GetHashCode(), new OptimizationHexCellChunk(gameOptimizer, hexgrid, cells[i], combineMethod, optimizationGroupType));
            }
        }

        public IOptimizationCluster AddObject(BatchEntityHelper batchEntityHelper)
        {
            // An assigned cell wins over position, so an object placed just past a cell edge still
            // goes to its assigned cell.
            HexCell hexCell = batchEntityHelper.HexCell;
            if (hexCell == null)
            {
                hexCell = hexgrid.GetCell(batchEntityHelper.transform.position);
            }

            IOptimizationChunk chunk;

            if (chunks.TryGetValue(hexCell.GetHashCode(), out chunk))
            {
                return chunk.Add(batchEntityHelper);
            }
            // A cell with no registered chunk gives the caller no cluster.
            return null;
        }

        /// <summary>
        /// Uses the same lookup as AddObject, so removal reaches the chunk that added the object as
        /// long as its HexCell is unchanged.
        /// </summary>
        public void RemoveObject(BatchEntityHelper batchEntityHelper)
        {
            HexCell hexCell = batchEntityHelper.HexCell;

            if (hexCell == null)
            {
                hexCell = hexgrid.GetCell(batchEntityHelper.transform.position);
            }

            IOptimizationChunk chunk;

            if (chunks.TryGetValue(hexCell.GetHashCode(), out chunk))
            {
                chunk.Remove(batchEntityHelper);
            }
        }

        public bool IsType(OptimizationGroupType type)
        {
            return (type == optimizationGroupType);
        }

        public void SetDisplayState(GroupDisplayState displayState)
        {
            foreach (IOptimizationChunk chunk in chunks.Values)
            {
                chunk.SetDisplayState(displayState);
            }
        }
    }

}
