/*
 * Flat summary of one saved game. It holds the file path, display name, timestamp, save-game
 * version with a validity flag, game mode, legendary toggle, score and keep level, player count
 * and names, custom goal, seed, and map size, shape and landscape. The constructor only assigns
 * each argument to the matching field; nothing is checked or derived.
 */
using System;
using TerraScape.Configs;
using TerraScape.Utilities;

namespace TerraScape.Gameplay
{
    [Serializable]
    public struct BasicGameDataInfos
    {
        public string filePath;
        public string name;
        public Timestamp timestamp;
        public string saveGameVersion;
        /// <summary>
        /// The flag is stored as the caller passes it; this struct does not compare saveGameVersion
        /// against anything.
        /// </summary>
        public bool isValidSaveGameVersion;
        public GameMode gameMode;
        public bool enableLegendaries;
        public int currentPoints;
        public int currentKeepLevel;
        public int playerCount;
        public string[] playerNames;
        public int customMPMapgGoal;
        public string seed;
        public MapSize mapSize;
        public MapShape mapShape;
        public LandscapeType landscape;

        public BasicGameDataInfos(string filePath, string name, Timestamp timestamp, string saveGameVersion,
            bool isValidSaveGameVersion, GameMode gameMode, bool enableLegendaries, int currentPoints,
            int currentKeepLevel, int playerCount, string[] playerNames, int customMPMapgGoal, string seed, MapSize mapSize,
            MapShape mapShape, LandscapeType landscape)
        {
            this.filePath = filePath;
            this.name = name;
            this.timestamp = timestamp;
            this.saveGameVersion = saveGameVersion;
            this.isValidSaveGameVersion = isValidSaveGameVersion;
            this.gameMode = gameMode;
            this.enableLegendaries = enableLegendaries;
            this.currentPoints = currentPoints;
            this.currentKeepLevel = currentKeepLevel;
            this.playerCount = playerCount;
            // Arrays are reference types, so this stores the caller's array itself, and later
            // changes to it show through this struct.
            this.playerNames = playerNames;
            this.customMPMapgGoal = customMPMapgGoal;
            this.seed = seed;
            this.mapSize = mapSize;
            this.mapShape = mapShape;
            this.landscape = landscape;
        }
    }
}
