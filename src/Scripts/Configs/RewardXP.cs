using System;

namespace TerraScape.Configs
{
    [Serializable]
    public class RewardXP
    {
        public GameStatType gameStatType;
        public int xp;
    }
}
