/*
 * Serializable record of a highscore for one map size and shape, together with its ranking and
 * overall point and medal totals.
 */
using TerraScape.Configs;
using UnityEngine;

namespace TerraScape.Gameplay
{
    [System.Serializable]
    public class HighscoreEntryData
    {
        /// <summary>
        /// The constructor sets every field, so these initializers only matter when an instance is
        /// built without it.
        /// </summary>
        public MapSize mapSize = MapSize.MEDIUM;
        public MapShape mapShape;
        public int highscore = 0;
        public MapRanking ranking;
        public int overallPoints = 0;
        public int overallMedals = 0;

        public HighscoreEntryData( MapSize mapSize, MapShape mapShape, int highscore, MapRanking mapRanking, int overallPoints, int overallMedals)
        {
            this.mapSize = mapSize;
            this.mapShape = mapShape;
            this.highscore = highscore;
            this.ranking = mapRanking;
            this.overallPoints = overallPoints;
            this.overallMedals = overallMedals;
        }
    }
}
