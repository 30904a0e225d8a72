using System;
using TerraScape.Utilities;

namespace TerraScape.Configs
{
    [Serializable]
    public class LeaderboardStat
    {
        public GameStatType gameStatType;

        public string LocaID()
        {
            return Helper.ToLocaId(gameStatType);
        }
    }
}
