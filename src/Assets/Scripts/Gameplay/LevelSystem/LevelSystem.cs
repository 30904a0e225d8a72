/*
 * Holds serializable records for level play: tallies that pair a building, feature, extra, quality
 * or clicked-object key with an int count, the game mode and game-over enums, and log entries.
 * Unity cannot serialize dictionaries, so a list of these key and count structs serves as the
 * stored tally.
 */
using TerraScape.Configs;
using TerraScape.Networking;
using UnityEngine;

namespace TerraScape.Gameplay
{
    [System.Serializable]
    public struct BuildingQuality
    {
        public PointsQuality quality;
        public int count;
    }

    /// <summary>
    /// Pairs a map ranking with a points value.
    /// </summary>
    [System.Serializable]
    public struct ChallengeRanking
    {
        public MapRanking mapRanking;
        public int points;
    }

    /// <summary>
    /// This tally is keyed by a plain object name string, not by an enum.
    /// </summary>
    [System.Serializable]
    public struct ClickedObjectCount
    {
        public string objectName;
        public int count;
    }

    [System.Serializable]
    public struct DemolishedBuildingCount
    {
        public BuildingType buildingType;
        public int count;
    }

    [System.Serializable]
    public struct DestroyedFeatureCount
    {
        public HexCellFeature featureType;
        public int count;
    }

    [System.Serializable]
    public struct ExtraCount
    {
        public ExtraCardType extraType;
        public int count;
    }

    /// <summary>
    /// These are implicit ordinals, and Unity stores enums as ints, so inserting or reordering
    /// members changes the meaning of saved values.
    /// </summary>
    [System.Serializable]
    public enum GameMode
    {
        Free, // singleplayer mode
        Challenge,
        MultiplayerVS,
        MultiplayerCoop,
        Sandbox, // tutorial
    }

    /// <summary>
    /// These are implicit ordinals as well, so new states belong at the end to keep stored values
    /// stable.
    /// </summary>
    [System.Serializable]
    public enum GameOverState
    {
        /// <summary>
        /// As the first member, running is 0 and therefore the default of any uninitialised
        /// GameOverState.
        /// </summary>
        running,

        // --- Challenge SP  --- for playerData
        SPWon,
        SPMapFullWon,
        SPCannotBuildWon,
        SPLost,

        // --- Challenge MP  --- for networkData
        MPMapFull,
        MPCannotBuild,
        MPGameOver,
        MPWon,

        // --- Free SP  --- for playerData
        SPMapFullLost,
        SPCannotBuildLost,

        ChallengeWon,
        ChallengeCannotBuildWon,
        ChallengeLost,
        ScenarioJustWon, // also a player can only win once now
    }

    /// <summary>
    /// One flat log record with a field for every kind of subject (deck, building, merged building,
    /// extra, legendary, feature), classified by logType, along with who triggered it, the points,
    /// the level and the map coordinates.
    /// </summary>
    [System.Serializable]
    public struct LogData
    {
        public TerraScape.Utilities.Timestamp timestamp;
        public LogType logType;

        public string playerName;
        public Color playerColor;

        public string customLoca;
        public DeckType deckType;
        public BuildingType buildingType;
        public MergedBuildingType mergedBuildingType;
        public ExtraCardType extraType;
        public LegendaryBuildingType legendaryBuildingType;
        public HexCellFeature featureType;

        public int points;
        public int level;

        public HexCoordinates coordinates;
    }

    /// <summary>
    /// These are ordinals, so reordering them would change how stored log entries are read.
    /// </summary>
    [System.Serializable]
    public enum LogType
    {
        ConnectionStatus,
        GameStatus,
        UnlockedDeck,
        UnlockedBuilding,
        BuiltBuilding,
        BuiltMergedBuilding,
        BuiltExtra,
        UpgradedKeep,
    }

    [System.Serializable]
    public struct MergedBuildingCount
    {
        public MergedBuildingType buildingType;
        public int count;
    }
} // namespace TerraScape.Gameplay
