/*
 * Serializable record of a highscore for one map size and shape together with its tier; the
 * constructor sets all four fields.
 */
using TerraScape.Configs;
using UnityEngine;

namespace TerraScape.Gameplay
{
    [System.Serializable]
    public class TierHighscoreEntryData
    {
        public MapSize mapSize = MapSize.MEDIUM;
        public MapShape mapShape;
        public int highscore = 0;
        public TierType tier;

        public TierHighscoreEntryData(MapSize mapSize, MapShape mapShape, int highscore, TierType tier)
        {
            this.mapSize = mapSize;
            this.mapShape = mapShape;
            this.highscore = highscore;
            this.tier = tier;
        }
    }
}
