using System;
using System.Collections.Generic;
using UnityEngine;

namespace TerraScape.Configs
{
    [Serializable]
    public class Map
    {
        private const int MaxLevel = 500;

        public string Id;
        public string UnlockID;
        public string Loca;
        public string DescriptionLoca;
        public string GoalDescriptionLoca;
        public string UnlockTaskTextLoca;
        public string ObjectiveMainQuestsID;
        public string ObjectiveOptionalQuestsID;
        public string LeaderboardName;
        public int LeaderboardScoreLimit;
        public Sprite MapIcon;
        public Sprite MapIconLocked;
        public Color Color = Color.white;
        public int Order;
        public MapSize MapSize;
        public MapShape MapShape;
        public LandscapeType LandscapeType;
        public int ElevationOffset;
        public float NormalizedCurveOffsetX;
        public float NormalizedCurveOffsetY;
        public bool IsKingdomTerra;
        public bool IsScenarioTerra;
        public float MapTierRewardMultiplier = 1f;
        public int MultiplayerVSBaseReward;
        public int[] MultiplayerTargetScoreTypes = new int[0];
        public int firstLevelThreshold = 20;
        public int levelThresholdIncrease = 10;
        public int firstLevelDeckBudget = 10;
        public int deckBudgetIncrease = 2;
        public float defaultFeatureSpawnChance = 1f;
        public List<FeatureSpawnChance> featureSpawnChances = new List<FeatureSpawnChance>();
        public List<MapTier> MapTiers = new List<MapTier>();
        public List<KeepUpgradeStep> KeepUpgrades = new List<KeepUpgradeStep>();
        public List<DeckUnlockData> DeckUnlockDatas = new List<DeckUnlockData>();
        public List<ExtraUnlockData> ExtraUnlockDatas = new List<ExtraUnlockData>();
        public MapGenConfigs MapGenConfigs = new MapGenConfigs();
        public HeightMapGenConfigs HeightMapGenConfigs = new HeightMapGenConfigs();

        [NonSerialized] private Dictionary<float, int[]> levelTables;

        public void CreateLevelTables(params float[] gameSpeedPointsMultipliers)
        {
            levelTables = new Dictionary<float, int[]>();
            foreach (float multiplier in gameSpeedPointsMultipliers)
            {
                GetLevelTable(multiplier);
            }
        }

        public int GetDeckThreshholdForLevel(int level, float gameSpeedPointsMultiplier)
        {
            if (level <= 0)
            {
                return 0;
            }
            int[] table = GetLevelTable(gameSpeedPointsMultiplier);
            return table[Mathf.Min(level, MaxLevel)];
        }

        public int GetDeckBudgetForLevel(int level, float gameSpeedPointsMultiplier)
        {
            int budget = firstLevelDeckBudget + Mathf.Max(level - 1, 0) * deckBudgetIncrease;
            return (int)(budget * gameSpeedPointsMultiplier);
        }

        public int GetLevelFromPoints_WrongCalc(int points, float gameSpeedPointsMultiplier)
        {
            int[] table = GetLevelTable(gameSpeedPointsMultiplier);
            for (int level = 1; level <= MaxLevel; level++)
            {
                if (table[level] > points)
                {
                    return level;
                }
            }
            return MaxLevel;
        }

        public int GetLevelFromPoints_CorrectCalc_CurrentlyUseForTiersOnly(int points, float gameSpeedPointsMultiplier)
        {
            int[] table = GetLevelTable(gameSpeedPointsMultiplier);
            int result = 0;
            for (int level = 1; level <= MaxLevel; level++)
            {
                if (table[level] > points)
                {
                    break;
                }
                result = level;
            }
            return result;
        }

        public float CalculateHighestDeckProgress(int points, float gameSpeedPointsMultiplier)
        {
            int level = GetLevelFromPoints_WrongCalc(points - 1, gameSpeedPointsMultiplier);
            int current = GetDeckThreshholdForLevel(level, gameSpeedPointsMultiplier);
            int previous = GetDeckThreshholdForLevel(level - 1, gameSpeedPointsMultiplier);
            if (current <= previous)
            {
                return 0f;
            }
            return Mathf.Clamp01((float)(points - previous) / (current - previous));
        }

        public float GetFeatureSpawnChanceByType(HexCellFeature featureType)
        {
            for (int i = 0; i < featureSpawnChances.Count; i++)
            {
                if (featureSpawnChances[i].featureType == featureType)
                {
                    return featureSpawnChances[i].chance;
                }
            }
            return defaultFeatureSpawnChance;
        }

        public MapTier GetMapTierByType(TierType tierType)
        {
            for (int i = 0; i < MapTiers.Count; i++)
            {
                if (MapTiers[i].tierType == tierType)
                {
                    return MapTiers[i];
                }
            }
            return new MapTier();
        }

        public MapTier GetCurrentReachedTierFromLevel(int level)
        {
            MapTier result = new MapTier();
            foreach (MapTier mapTier in GetSortedMapTiers())
            {
                if (mapTier.playerLevel <= level)
                {
                    result = mapTier;
                }
            }
            return result;
        }

        public MapTier GetCurrentReachedTierFromPoints(int points, float gameSpeedPointsMultiplier)
        {
            MapTier result = new MapTier();
            foreach (MapTier mapTier in GetSortedMapTiers())
            {
                if (GetDeckThreshholdForLevel(mapTier.playerLevel, gameSpeedPointsMultiplier) <= points)
                {
                    result = mapTier;
                }
            }
            return result;
        }

        public MapTier GetCurrentTargetTierFromPoints(int points, float gameSpeedPointsMultiplier)
        {
            List<MapTier> sorted = GetSortedMapTiers();
            foreach (MapTier mapTier in sorted)
            {
                if (GetDeckThreshholdForLevel(mapTier.playerLevel, gameSpeedPointsMultiplier) > points)
                {
                    return mapTier;
                }
            }
            return sorted.Count > 0 ? sorted[sorted.Count - 1] : new MapTier();
        }

        public List<MapTier> GetAllReachedMapTiersFromPoints(int points, float gameSpeedPointsMultiplier)
        {
            return GetSortedMapTiers().FindAll(x => GetDeckThreshholdForLevel(x.playerLevel, gameSpeedPointsMultiplier) <= points);
        }

        public List<MapTier> GetAllReachedMapTiersFromPoints(TierType tierType)
        {
            MapTier reference = GetMapTierByType(tierType);
            return GetSortedMapTiers().FindAll(x => x.playerLevel <= reference.playerLevel && x.tierType != TierType.None);
        }

        public List<KeepUpgradeStep> GetKeepUpgradeStepsWihtinPointsRange(int points, float gameSpeedPointsMultiplier)
        {
            MapTier reached = GetCurrentReachedTierFromPoints(points, gameSpeedPointsMultiplier);
            MapTier target = GetCurrentTargetTierFromPoints(points, gameSpeedPointsMultiplier);
            return KeepUpgrades.FindAll(x => x.playerLevel > reached.playerLevel && x.playerLevel <= target.playerLevel);
        }

        public List<KeepUpgradeStep> GetKeepUpgradeStepsWihtinCurrentTierRange(TierType tierType)
        {
            MapTier target = GetMapTierByType(tierType);
            int previousLevel = 0;
            foreach (MapTier mapTier in GetSortedMapTiers())
            {
                if (mapTier.playerLevel < target.playerLevel)
                {
                    previousLevel = mapTier.playerLevel;
                }
            }
            return KeepUpgrades.FindAll(x => x.playerLevel > previousLevel && x.playerLevel <= target.playerLevel);
        }

        public KeepUpgradeStep GetKeepUpgradeStepByKeepLevel(int keepLevel)
        {
            KeepUpgradeStep result = new KeepUpgradeStep();
            bool found = false;
            foreach (KeepUpgradeStep step in KeepUpgrades)
            {
                if (step.keepLevel == keepLevel)
                {
                    return step;
                }
                if (step.keepLevel < keepLevel && (!found || step.keepLevel > result.keepLevel))
                {
                    result = step;
                    found = true;
                }
            }
            return result;
        }

        public KeepUpgradeStep GetHighestKeepUpgradeStep()
        {
            KeepUpgradeStep result = new KeepUpgradeStep();
            for (int i = 0; i < KeepUpgrades.Count; i++)
            {
                if (i == 0 || KeepUpgrades[i].keepLevel > result.keepLevel)
                {
                    result = KeepUpgrades[i];
                }
            }
            return result;
        }

        public DeckUnlockData? GetDeckUnlockDataByType(DeckType deckType)
        {
            for (int i = 0; i < DeckUnlockDatas.Count; i++)
            {
                if (DeckUnlockDatas[i].deckType == deckType)
                {
                    return DeckUnlockDatas[i];
                }
            }
            return null;
        }

        public ExtraUnlockData? GetExtraUnlockDataByType(ExtraCardType extraType)
        {
            for (int i = 0; i < ExtraUnlockDatas.Count; i++)
            {
                if (ExtraUnlockDatas[i].extraType == extraType)
                {
                    return ExtraUnlockDatas[i];
                }
            }
            return null;
        }

        public int GetMultiplayerTargetScoreByType(MultiplayerTargetScoreType targetScoreType)
        {
            int index = (int)targetScoreType;
            if (index < 0 || index >= MultiplayerTargetScoreTypes.Length)
            {
                return 0;
            }
            return MultiplayerTargetScoreTypes[index];
        }

        public MultiplayerTargetScoreType GetTargetScoreTypeByScore(int score)
        {
            for (int i = 0; i < MultiplayerTargetScoreTypes.Length; i++)
            {
                if (MultiplayerTargetScoreTypes[i] == score)
                {
                    return (MultiplayerTargetScoreType)i;
                }
            }
            return default;
        }

        private List<MapTier> GetSortedMapTiers()
        {
            List<MapTier> sorted = new List<MapTier>(MapTiers);
            sorted.Sort((a, b) => a.playerLevel.CompareTo(b.playerLevel));
            return sorted;
        }

        private int[] GetLevelTable(float gameSpeedPointsMultiplier)
        {
            if (levelTables == null)
            {
                levelTables = new Dictionary<float, int[]>();
            }
            if (!levelTables.TryGetValue(gameSpeedPointsMultiplier, out int[] table))
            {
                table = new int[MaxLevel + 1];
                int total = 0;
                for (int level = 1; level <= MaxLevel; level++)
                {
                    total += firstLevelThreshold + (level - 1) * levelThresholdIncrease;
                    table[level] = (int)(total * gameSpeedPointsMultiplier);
                }
                levelTables.Add(gameSpeedPointsMultiplier, table);
            }
            return table;
        }
    }
}
