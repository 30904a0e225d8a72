/*
 * One leaderboard row holding a user's name, rank and score, plus an int array of extra details.
 */
using UnityEngine;

namespace TerraScape.Leaderboards
{
    [System.Serializable]
    public struct LeaderboardUserData
    {
        public string username;
        public int rank;
        public int score;
        public int[] details;
    }
} // namespace TerraScape.Leaderboards
