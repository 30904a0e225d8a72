using System;

namespace TerraScape.Configs
{
    [Serializable]
    public class MapGenConfigs
    {
        public int maxNumberOfRivers = 3;
        public int minRiverLength = 4;
        public int maxRiverLength = 16;
        public int maxRiverNeighborBlocker = 2;
        public int maxLakeSize = 12;
    }
}
