/*
 * Routes objects to optimization chunks by the grid chunk their position falls in. At
 * construction, each run of groupedChunk consecutive HexGridChunks shares one
 * OptimizationHexGridChunk, registered in a dictionary under every member chunk's number. Add and
 * remove look up the cell under the object's transform position and forward to that chunk. Display
 * changes go to every dictionary value.
 */
using System.Collections.Generic;
using TerraScape.Map;


namespace TerraScape.Optimizations
{
    public class OptimizationGroupChunks : IOptimizationGroup
    {
        HexGrid hexgrid;
        GameOptimizer gameOptimizer;
        Dictionary<int, IOptimizationChunk> chunks = new Dictionary<int, IOptimizationChunk>();
        OptimizationGroupType optimizationGroupType;
        public bool IsActive { get; set; }
        CombineMethodType combineMethod;

        public OptimizationGroupChunks(GameOptimizer gameOptimizer, HexGrid hexgrid, CombineMethodType combineMethod, OptimizationGroupType optimizationGroupType, int groupedChunk = 1)
        {
            this.gameOptimizer = gameOptimizer;

            this.hexgrid = hexgrid;
            this.optimizationGroupType = optimizationGroupType;
            this.combineMethod = combineMethod;

            Initialize(groupedChunk);
        }

        /// <summary>
        /// With groupedChunks 2 and five grid chunks, indices 0–1 share one object, 2–3 another and
        /// 4 stands alone; each shared object is built from the first chunk of its run. Chunk
        /// numbers must be unique, because Dictionary.Add throws on a duplicate key.
        /// </summary>
        void Initialize(int groupedChunks)
        {
            HexGridChunk[] hexGridChunks = hexgrid.GetHexGridChunks;

            for (int i = 0; i < hexGridChunks.Length; i += groupedChunks)
            {
                var newChunk = new OptimizationHexGridChunk(gameOptimizer, hexgrid, hexGridChunks[i], combineMethod, optimizationGroupType);

                for (int x = 0; x < groupedChunks; x++)
                {
                    if (i + x > hexGridChunks.Length - 1) break;
                    HexGridChunk chunk = hexgrid.GetHexGridChunks[i + x];
                    chunks.Add(chunk.chunkNumber, newChunk);
                }
            }
        }

        public bool IsType(OptimizationGroupType type)
        {
            return (type == optimizationGroupType);
        }

        public IOptimizationCluster AddObject(BatchEntityHelper batchEntityHelper)
        {
            // Uses position only, unlike the per-cell group; a chunk number with no entry returns
            // null.
            HexCell hexCell = hexgrid.GetCell(batchEntityHelper.transform.position);
            IOptimizationChunk chunk;

            if (chunks.TryGetValue(hexCell.chunk.chunkNumber, out chunk))
            {
                return chunk.Add(batchEntityHelper);
            }
            return null;
        }

        public void RemoveObject(BatchEntityHelper batchEntityHelper)
        {
            HexCell hexCell = hexgrid.GetCell(batchEntityHelper.transform.position);
            IOptimizationChunk chunk;

            if (chunks.TryGetValue(hexCell.chunk.chunkNumber, out chunk))
            {
                chunk.Remove(batchEntityHelper);
            }
        }

        public void SetDisplayState(GroupDisplayState displayState)
        {
            // A grouped chunk object sits under several keys and receives this call once per key;
            // clusters skip repeats of the state they already hold.
            foreach (IOptimizationChunk chunk in chunks.Values)
            {
                chunk.SetDisplayState(displayState);
            }
        }
    }

}
