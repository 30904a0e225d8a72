using System;

namespace TerraScape.Configs
{
    [Serializable]
    public struct MapChunkSize
    {
        public MapSize mapSize;
        public int chunkCount;
    }
}
