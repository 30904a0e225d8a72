using System;

namespace TerraScape.Configs
{
    [Serializable]
    public struct MapRankingPoints
    {
        public MapRanking mapRanking;
        public int points;
    }
}
