/*
 * Serializable record of one challenge's best result: its ID, highscore and ranking, all set by
 * the single constructor.
 */
using TerraScape.Configs;
using UnityEngine;

namespace TerraScape.Gameplay
{
    [System.Serializable]
    public class ChallengeEntryData
    {
        public string challengeId;
        public int highscore = 0;
        public MapRanking ranking;

        public ChallengeEntryData(string challengeId, int highscore, MapRanking mapRanking)
        {
            this.challengeId = challengeId;
            this.highscore = highscore;
            this.ranking = mapRanking;
        }
    }
}
