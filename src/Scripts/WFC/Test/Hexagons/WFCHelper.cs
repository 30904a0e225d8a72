using System.Collections.Generic;
using TerraScape.WFC.Test.Hexagons.Map;

namespace TerraScape.WFC.Test.Hexagons
{
    /// <summary>
    /// Layout of the square offset grid of slots: neighbors, borders and the order in which the slots are collapsed.
    /// </summary>
    public static class WFCHelper
    {
        static int cellCount;
        static BiomeInfos biomeInfos;
        static int[][] neighborIndices;

        /// <param name="cellCount">Slots per row and per column.</param>
        /// <param name="oddRowsShifted">True if the odd rows are shifted half a cell to the right, else the even rows are.</param>
        public static void InitializeHelper(int cellCount, bool oddRowsShifted, BiomeInfos biomeInfos)
        {
            WFCHelper.cellCount = cellCount;
            WFCHelper.biomeInfos = biomeInfos;

            neighborIndices = new int[cellCount * cellCount][];
            for (int z = 0, i = 0; z < cellCount; z++)
            {
                int shift = oddRowsShifted ? (z & 1) : 1 - (z & 1);
                for (int x = 0; x < cellCount; x++, i++)
                {
                    neighborIndices[i] = new int[]
                    {
                        GetIndex(x + shift, z + 1),
                        GetIndex(x + 1, z),
                        GetIndex(x + shift, z - 1),
                        GetIndex(x + shift - 1, z - 1),
                        GetIndex(x - 1, z),
                        GetIndex(x + shift - 1, z + 1)
                    };
                }
            }
        }

        static int GetIndex(int x, int z)
        {
            if (x < 0 || z < 0 || x >= cellCount || z >= cellCount)
                return -1;
            return x + z * cellCount;
        }

        /// <summary>
        /// The indices of the six neighbors in the order of HexDirection, -1 where the grid ends.
        /// </summary>
        public static int[] GetNeighbors(int index)
        {
            return neighborIndices[index];
        }

        public static bool IsOuterSlot(int index)
        {
            int x = index % cellCount;
            int z = index / cellCount;
            return x == 0 || z == 0 || x == cellCount - 1 || z == cellCount - 1;
        }

        public static bool AreCompatible(Module module, Module otherModule)
        {
            return biomeInfos.CanBeNeighbors(module.biome, otherModule.biome);
        }

        public static float GetWeight(Module module)
        {
            return module.weight * biomeInfos.GetWeight(module.biome);
        }

        /// <summary>
        /// Returns the indices of the slots in the order in which they are collapsed.
        /// </summary>
        /// <param name="outerSlotsPredefined">The outer slots are set beforehand and are left out.</param>
        public static List<int> CalculateOrder(CollapseStyle collapseStyle, bool outerSlotsPredefined)
        {
            int slotCount = cellCount * cellCount;
            List<int> order = new List<int>(slotCount);
            bool[] done = new bool[slotCount];
            int[] doneNeighbors = new int[slotCount];

            if (outerSlotsPredefined)
            {
                for (int i = 0; i < slotCount; i++)
                {
                    if (IsOuterSlot(i))
                    {
                        done[i] = true;
                        AddToNeighborCounts(i, done, doneNeighbors, null, null);
                    }
                }
            }

            switch (collapseStyle)
            {
                case CollapseStyle.ByNeighborCount:
                    // the next slot is always one with the most neighbors that are already set
                    List<int>[] buckets = new List<int>[7];
                    int[] bucketPositions = new int[slotCount];
                    for (int b = 0; b < buckets.Length; b++)
                        buckets[b] = new List<int>();

                    for (int i = 0; i < slotCount; i++)
                    {
                        if (!done[i])
                        {
                            bucketPositions[i] = buckets[doneNeighbors[i]].Count;
                            buckets[doneNeighbors[i]].Add(i);
                        }
                    }

                    while (order.Count < slotCount)
                    {
                        int bucket = buckets.Length - 1;
                        while (bucket >= 0 && buckets[bucket].Count == 0)
                            bucket--;
                        if (bucket < 0)
                            break;

                        int slot = buckets[bucket][UnityEngine.Random.Range(0, buckets[bucket].Count)];
                        RemoveFromBucket(buckets[bucket], bucketPositions, slot);

                        done[slot] = true;
                        order.Add(slot);
                        AddToNeighborCounts(slot, done, doneNeighbors, buckets, bucketPositions);
                    }
                    break;
            }

            return order;
        }

        static void AddToNeighborCounts(int slot, bool[] done, int[] doneNeighbors, List<int>[] buckets, int[] bucketPositions)
        {
            int[] neighbors = neighborIndices[slot];
            for (int n = 0; n < neighbors.Length; n++)
            {
                int neighbor = neighbors[n];
                if (neighbor < 0 || done[neighbor])
                    continue;

                if (buckets != null)
                {
                    RemoveFromBucket(buckets[doneNeighbors[neighbor]], bucketPositions, neighbor);
                    doneNeighbors[neighbor]++;
                    bucketPositions[neighbor] = buckets[doneNeighbors[neighbor]].Count;
                    buckets[doneNeighbors[neighbor]].Add(neighbor);
                }
                else
                {
                    doneNeighbors[neighbor]++;
                }
            }
        }

        static void RemoveFromBucket(List<int> bucket, int[] bucketPositions, int slot)
        {
            int position = bucketPositions[slot];
            int last = bucket[bucket.Count - 1];
            bucket[position] = last;
            bucketPositions[last] = position;
            bucket.RemoveAt(bucket.Count - 1);
        }
    }
}
