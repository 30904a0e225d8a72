using System;

namespace TerraScape.Configs
{
    [Serializable]
    public class RewardXPs
    {
        public RewardXP[] rewards = new RewardXP[0];
        public LeaderboardStat[] leaderboardStats = new LeaderboardStat[0];

        public RewardXP[] GetAllRewards()
        {
            return rewards;
        }

        public RewardXP GetRewardByType(GameStatType gameStatType)
        {
            RewardXP reward = Array.Find(rewards, x => x.gameStatType == gameStatType);
            return reward ?? new RewardXP { gameStatType = gameStatType };
        }

        public LeaderboardStat[] GetLeaderboardStats()
        {
            return leaderboardStats;
        }
    }
}
