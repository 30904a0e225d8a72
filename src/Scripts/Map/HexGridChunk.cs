using TerraScape.Configs;
using UnityEngine;

namespace TerraScape.Map
{
    public class HexGridChunk : MonoBehaviour
    {
        public int chunkNumber;

        public MeshRenderer water;

        HexCell[] cells;

        void Awake()
        {
            cells = new HexCell[HexMetrics.ChunkSizeX * HexMetrics.ChunkSizeZ];
        }

        public void AddCell(int index, HexCell cell)
        {
            cells[index] = cell;
            cell.transform.SetParent(transform, false);
        }

        public bool HasCellHashCode(int hashCode)
        {
            for (int i = 0; i < cells.Length; i++)
            {
                if (cells[i] != null && cells[i].GetHashCode() == hashCode)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Marks the chunk to be rebuilt at the end of the frame.
        /// </summary>
        public void Refresh()
        {
            enabled = true;
        }

        void LateUpdate()
        {
            enabled = false;
        }
    }
}
