/*
 * Keeps all puzzle challenge behaviour and only sets the leaderboard name to 'Weekly #' followed
 * by the number.
 */
using System;
using TerraScape.Objectives;
using UnityEngine;

namespace TerraScape.Gameplay
{
    [Serializable]
    public class WeeklyChallenge : PuzzleChallenge
    {
        private static string dynamicLeaderboardName = "Weekly #";

        public override string GetLeaderboardName()
        {
            return dynamicLeaderboardName + Number;
        }
    }
}
