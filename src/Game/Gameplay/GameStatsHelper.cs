/*
 * Computes statistics for the local player's current game: whole-number values for leaderboard
 * entries, and localized display strings for a stats screen. GetRunningGameStatAmount maps a
 * GameStatType to an int by reading the player's GameStats snapshot, or for coverage and keep
 * level the live game. GetLeaderboardScoreDetails runs that mapping over the leaderboard stat list
 * from configuration. The string helpers mostly mirror the int helpers but add localized names
 * through LocaDB. Everything reads the static Game.currentGame and Configurations._configs, so
 * callers need an active game and loaded configs.
 */
using TerraScape.Configs;
using TerraScape.Settings;
using TerraScape.Loca;
using System.Text;

namespace TerraScape.Gameplay
{
    public static class GameStatsHelper
    {
        #region Public
        /// <summary>
        /// Returns 0 when there is no current game or local player, for MostPointsBuildingType, and
        /// for any type without a case. The value is not always a count: MostBuiltBuilding returns
        /// a building type cast to int. PlayTime, Coverage and BuildingAverageRating are truncated
        /// toward zero.
        /// </summary>
        public static int GetRunningGameStatAmount(GameStatType type)
        {
            // This guard also protects GetKeepLevel and GetCoverageAmount, which dereference
            // Game.currentGame and localPlayer without checking.
            if (Game.currentGame == null || Game.currentGame.localPlayer == null) { return 0; }

            GameStats gameStat = Game.currentGame.localPlayer.GetGameStats();

            switch (type)
            {
                case GameStatType.PlayTime:
                    return GetTime(gameStat);
                case GameStatType.KeepLevl:
                    return GetKeepLevel();   
                case GameStatType.BuildingsBuiltTotal:
                    return GetBuildingCount(gameStat);
                case GameStatType.MostPointsBuilding:
                    return GetMostPointsBuildingAmount(gameStat);
                case GameStatType.DeckDrawnTotal:
                    return GetDecksDrawnTotal(gameStat);
                case GameStatType.MostDrawnDeck:
                    return GetMostDrawnDeckAmount(gameStat);
                case GameStatType.MostPointsDeck:
                    return GetMostPointsDeckAmount(gameStat);
                case GameStatType.MergedBuildingsTotal:
                    return GetMergedBuildingsCount(gameStat);
                case GameStatType.MostPointsBuildingType:
                    return 0;
                case GameStatType.Coverage:
                    return GetCoverageAmount(gameStat);
                case GameStatType.BuildingAverageRating:
                    return GetAverageBuildingRatingAmount(gameStat);
                case GameStatType.mostPointsBuildingMoodType:
                    return GetMostPointsBuildingTypeAmount(gameStat);
                case GameStatType.DecksInDeckManager:
                    return GetExtraCardsCount(gameStat);
                case GameStatType.MostBuiltBuilding:
                    return GetMostBuiltBuildingIndex(gameStat);
                case GameStatType.BuildingQualityGoldCount:
                    // The four quality cases read .count from the first matching BuildingQuality
                    // entry, or from the default value when none matches.
                    return GetBuildingQualityByPointsQuality(gameStat, PointsQuality.Gold).count;
                case GameStatType.BuildingQualitySilverCount:
                    return GetBuildingQualityByPointsQuality(gameStat, PointsQuality.Silver).count;
                case GameStatType.BuildingQualityBronzeCount:
                    return GetBuildingQualityByPointsQuality(gameStat, PointsQuality.Bronze).count;  
                case GameStatType.pointsNeutral:
                    return GetBuildingQualityByPointsQuality(gameStat, PointsQuality.Neutral).count;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Builds one score per configured leaderboard stat. Entry i belongs to element i of the
        /// array GetLeaderboardStats returns, because both read the same rewardXPs list.
        /// </summary>
        public static int[] GetLeaderboardScoreDetails()
        {
            // Unlike GetLeaderboardStats, this does not check GameManager._gameManager.
            if(Game.currentGame == null || Game.currentGame.localPlayer == null || Configurations._configs == null) { return null; }

            GameStats gameStat = Game.currentGame.localPlayer.GetGameStats();

            // Stats equal to the type's default value count as nothing recorded, so the result is
            // null, not an array of zeros.
            if (gameStat.Equals(default(GameStats))) { return null; }

            LeaderboardStat[] all = Configurations._configs.rewardXPs.GetLeaderboardStats();
            int[] details = new int [all.Length];
            for (int i = 0; i < all.Length; i++)
            {
                details[i] = GetRunningGameStatAmount(all[i].gameStatType);
            }

            return details;
        }

        /// <summary>
        /// Returns null unless both GameManager._gameManager and the configs are present.
        /// </summary>
        public static LeaderboardStat[] GetLeaderboardStats()
        {
            if(GameManager._gameManager != null && Configurations._configs != null)
            {
                return Configurations._configs.rewardXPs.GetLeaderboardStats();
            }

            return null;
        }

        public static int GetLeaderboardStatsCount()
        {
            LeaderboardStat[] all = GetLeaderboardStats();
            // A missing list gives 0, so callers can size arrays without a null check.
            return all != null ? all.Length : 0;
        }

        #endregion
        #region Game Stats 

        /// <summary>
        /// Picks the entry with the largest count. Strict &gt; keeps the earliest entry on a tie:
        /// counts 3, 5, 5 pick the second entry. Its building type is then resolved through the
        /// building config and localized. An empty list gives an empty string.
        /// </summary>
        private static string GetMostBuiltBuilding(GameStats gameStats)
        {
            string result = string.Empty;

            if (gameStats.builtBuildings.Count > 0)
            {
                BuildingCount buildingCount = gameStats.builtBuildings[0];

                for (int i = 1; i < gameStats.builtBuildings.Count; i++)
                {
                    if (gameStats.builtBuildings[i].count > buildingCount.count)
                    {
                        buildingCount = gameStats.builtBuildings[i];
                    }
                }

                result = LocaDB.Get(Configurations._configs.buildings.GetBuildingByType(buildingCount.buildingType).BuildingLoca, CurrentSettings.currentLanguage);
            }

            return result;
        }

        /// <summary>
        /// Text form of the DecksInDeckManager stat, read straight from GameStats.
        /// </summary>
        public static string GetExtraCardsCountString(GameStats gameStats)
        {
            return gameStats.GetStatByType(GameStatType.DecksInDeckManager).ToString();
        }

        /// <summary>
        /// Ranks by overallPoints, not highestPoints, and appends the winning total in parentheses,
        /// e.g. "&lt;name&gt; (42)". On a tie the earliest entry stays.
        /// </summary>
        public static string GetMostPointsBuildingType(GameStats gameStats)
        {
            string result = string.Empty;

            if (gameStats.builtBuildings.Count > 0)
            {
                BuildingCount buildingCount = gameStats.builtBuildings[0];

                for (int i = 1; i < gameStats.builtBuildings.Count; i++)
                {
                    if (gameStats.builtBuildings[i].overallPoints > buildingCount.overallPoints)
                    {
                        buildingCount = gameStats.builtBuildings[i];
                    }
                }

                result = LocaDB.Get(Configurations._configs.buildings.GetBuildingByType(buildingCount.buildingType).BuildingLoca, CurrentSettings.currentLanguage) + " (" + buildingCount.overallPoints.ToString() + ")";
            }

            return result;
        }

        /// <summary>
        /// Returns a weighted average: all overallPoints divided by all counts, not the mean of
        /// per-type averages. Counts 2 and 3 with points 10 and 20 give 30 / 5 = 6, shown as "6.0".
        /// An empty list gives "0".
        /// </summary>
        public static string GetAverageBuildingRating(GameStats gameStats)
        {
            string result = "0";

            if (gameStats.builtBuildings.Count > 0)
            {
                // Float sums make the division fractional. With a zero total count, float division
                // yields NaN or infinity and does not throw.
                float buildingCountCount = 0;
                float buildingCountOverallPoints = 0;

                for (int i = 0; i < gameStats.builtBuildings.Count; i++)
                {
                    buildingCountCount += gameStats.builtBuildings[i].count;
                    buildingCountOverallPoints += gameStats.builtBuildings[i].overallPoints;
                }

                // "0.0" rounds to one decimal place using the current culture's decimal separator.
                result = (buildingCountOverallPoints / buildingCountCount).ToString("0.0");
            }

            return result;
        }

        /// <summary>
        /// The gameStats argument is ignored. Coverage comes from the live game, so this needs
        /// Game.currentGame to be set.
        /// </summary>
        public static string GetCoverage(GameStats gameStats)
        {
            return Game.currentGame.GetCoverage().ToString("0.00");
        }

        /// <summary>
        /// Each locale ID is looked up in the current language. The text runs bronze, silver, gold:
        /// counts 4, 2 and 1 give "4 &lt;bronze&gt; / 2 &lt;silver&gt; / 1 &lt;gold&gt;".
        /// </summary>
        public static string GetBuildingRating(GameStats gameStats, string goldRatingLocaID, string silverRatingLocaID, string bronzeRatingLocaID)
        {
            int goldCount = GetBuildingQualityByPointsQuality(gameStats, PointsQuality.Gold).count;
            int silverCount = GetBuildingQualityByPointsQuality(gameStats, PointsQuality.Silver).count;
            int bronzeCount = GetBuildingQualityByPointsQuality(gameStats, PointsQuality.Bronze).count;

            string gold = LocaDB.Get(goldRatingLocaID, CurrentSettings.currentLanguage);
            string silver = LocaDB.Get(silverRatingLocaID, CurrentSettings.currentLanguage);
            string bronze = LocaDB.Get(bronzeRatingLocaID, CurrentSettings.currentLanguage);

            StringBuilder result = new StringBuilder();
            result.Append(bronzeCount);
            result.Append(" ");
            result.Append(bronze);
            result.Append(" / ");
            result.Append(silverCount);
            result.Append(" ");
            result.Append(silver);
            result.Append(" / ");
            result.Append(goldCount);
            result.Append(" ");
            result.Append(gold);

            return result.ToString();
        }

        /// <summary>
        /// Ranks decks by overallPoints, keeps the first on a tie, and returns the localized deck
        /// name followed by its points in parentheses. An empty list gives an empty string.
        /// </summary>
        public static string GetMostPointsDeck(GameStats gameStats)
        {
            string result = string.Empty;

            if (gameStats.drawnDecks.Count > 0)
            {
                DeckCount deckCount = gameStats.drawnDecks[0];

                for (int i = 1; i < gameStats.drawnDecks.Count; i++)
                {
                    if (gameStats.drawnDecks[i].overallPoints > deckCount.overallPoints)
                    {
                        deckCount = gameStats.drawnDecks[i];
                    }
                }

                result = LocaDB.Get(Configurations._configs.decks.GetDeckByType(deckCount.deckType).DeckLoca, CurrentSettings.currentLanguage) + " (" + deckCount.overallPoints.ToString() + ")";
            }

            return result;
        }

        /// <summary>
        /// Splits a second count into zero-padded fields. 3725 gives hours 1, minutes 125 / 60 = 2
        /// and seconds 5, so "01:02:05". D2 is only a minimum width, so 100 hours or more prints
        /// three digits.
        /// </summary>
        public static string GetTime(int secs)
        {
            int hours = secs / 3600;
            int minutes = (secs % 3600) / 60;
            secs %= 60;

            return string.Format("{0:D2}:{1:D2}:{2:D2}", hours, minutes, secs);
        }

        /// <summary>
        /// Highest count wins. Writing the test as current &lt; candidate still replaces only on a
        /// strict increase, so the first of equal decks is kept.
        /// </summary>
        public static string GetMostDrawnDeck(GameStats gameStats)
        {
            string result = string.Empty;

            if (gameStats.drawnDecks.Count > 0)
            {
                DeckCount deckCount = gameStats.drawnDecks[0];

                for (int i = 1; i < gameStats.drawnDecks.Count; i++)
                {
                    if ( deckCount.count < gameStats.drawnDecks[i].count)
                    {
                        deckCount = gameStats.drawnDecks[i];
                    }
                }

                result = LocaDB.Get(Configurations._configs.decks.GetDeckByType(deckCount.deckType).DeckLoca, CurrentSettings.currentLanguage);
            }

            return result;
        }

        /// <summary>
        /// Ranks by the highestPoints field and shows that value in parentheses.
        /// GetMostPointsBuildingType compares overallPoints instead.
        /// </summary>
        public static string GetMostPointsBuilding(GameStats gameStats)
        {
            string result = string.Empty;

            if (gameStats.builtBuildings.Count > 0)
            {
                BuildingCount buildingCount = gameStats.builtBuildings[0];

                for (int i = 1; i < gameStats.builtBuildings.Count; i++)
                {
                    if (gameStats.builtBuildings[i].highestPoints > buildingCount.highestPoints)
                    {
                        buildingCount = gameStats.builtBuildings[i];
                    }
                }

                result = LocaDB.Get(Configurations._configs.buildings.GetBuildingByType(buildingCount.buildingType).BuildingLoca, CurrentSettings.currentLanguage) + " (" + buildingCount.highestPoints.ToString() + ")";
            }

            return result;
        }
        #endregion
        #region Game Stats as Int

        /// <summary>
        /// Int twin of GetMostPointsDeck: the winning overallPoints, or 0 when no decks were drawn.
        /// </summary>
        public static int GetMostPointsDeckAmount(GameStats gameStats)
        {
            int result = 0;

            if (gameStats.drawnDecks.Count > 0)
            {
                DeckCount deckCount = gameStats.drawnDecks[0];

                for (int i = 1; i < gameStats.drawnDecks.Count; i++)
                {
                    if (gameStats.drawnDecks[i].overallPoints > deckCount.overallPoints)
                    {
                        deckCount = gameStats.drawnDecks[i];
                    }
                }

                result = deckCount.overallPoints;
            }

            return result;
        }

        /// <summary>
        /// Returns the largest overallPoints among built building entries, or 0 if there are none.
        /// GetRunningGameStatAmount uses this for mostPointsBuildingMoodType.
        /// </summary>
        public static int GetMostPointsBuildingTypeAmount(GameStats gameStats)
        {
            int result = 0;

            if (gameStats.builtBuildings.Count > 0)
            {
                BuildingCount buildingCount = gameStats.builtBuildings[0];

                for (int i = 1; i < gameStats.builtBuildings.Count; i++)
                {
                    if (gameStats.builtBuildings[i].overallPoints > buildingCount.overallPoints)
                    {
                        buildingCount = gameStats.builtBuildings[i];
                    }
                }

                result = buildingCount.overallPoints;
            }

            return result;
        }

        public static int GetExtraCardsCount(GameStats gameStats)
        {
            return gameStats.GetStatByType(GameStatType.DecksInDeckManager);
        }

        /// <summary>
        /// Same search as GetMostBuiltBuilding, but returns the enum's underlying value. An empty
        /// list gives 0, which is the same as a building type whose value is 0.
        /// </summary>
        private static int GetMostBuiltBuildingIndex(GameStats gameStats)
        {
            if (gameStats.builtBuildings.Count > 0)
            {
                BuildingCount buildingCount = gameStats.builtBuildings[0];

                for (int i = 1; i < gameStats.builtBuildings.Count; i++)
                {
                    if (gameStats.builtBuildings[i].count > buildingCount.count)
                    {
                        buildingCount = gameStats.builtBuildings[i];
                    }
                }

                return (int)buildingCount.buildingType;
            }

            return 0;
        }

        /// <summary>
        /// Same weighted average as GetAverageBuildingRating, but the int cast truncates: points 29
        /// over count 5 give 5.8, which becomes 5.
        /// </summary>
        private static int GetAverageBuildingRatingAmount(GameStats gameStats)
        {
            int result = 0;

            if (gameStats.builtBuildings.Count > 0)
            {
                float buildingCountCount = 0;
                float buildingCountOverallPoints = 0;

                for (int i = 0; i < gameStats.builtBuildings.Count; i++)
                {
                    buildingCountCount += gameStats.builtBuildings[i].count;
                    buildingCountOverallPoints += gameStats.builtBuildings[i].overallPoints;
                }

                result = (int)(buildingCountOverallPoints / buildingCountCount);
            }

            return result;
        }

        /// <summary>
        /// The cast drops the fraction that GetCoverage shows to two decimals, so 0.97 becomes 0.
        /// </summary>
        private static int GetCoverageAmount(GameStats gameStats)
        {
            return (int)Game.currentGame.GetCoverage();
        }

        /// <summary>
        /// Linear search returning the first entry with the matching quality. If none matches it
        /// returns default(BuildingQuality), and callers read .count from that.
        /// </summary>
        private static BuildingQuality GetBuildingQualityByPointsQuality(GameStats gameStats, PointsQuality pointsQuality)
        {
            for (int i = 0; i < gameStats.buildingQualities.Count; i++)
            {
                if(gameStats.buildingQualities[i].quality == pointsQuality)
                {
                    return gameStats.buildingQualities[i];
                }
            }

            return default;
        }

        /// <summary>
        /// Reads the stored stat directly rather than deriving it from builtBuildings.
        /// </summary>
        private static int GetMergedBuildingsCount(GameStats gameStats)
        {
            return gameStats.GetStatByType(GameStatType.MergedBuildingsTotal);
        }

        /// <summary>
        /// Returns the draw count of the most drawn deck, or 0 with no drawn decks.
        /// </summary>
        private static int GetMostDrawnDeckAmount(GameStats gameStats)
        {
            int result = 0;

            if (gameStats.drawnDecks.Count > 0)
            {
                DeckCount deckCount = gameStats.drawnDecks[0];

                for (int i = 1; i < gameStats.drawnDecks.Count; i++)
                {
                    if (deckCount.count < gameStats.drawnDecks[i].count)
                    {
                        deckCount = gameStats.drawnDecks[i];
                    }
                }

                result = deckCount.count;
            }

            return result;
        }

        /// <summary>
        /// Stored total, not a sum over drawnDecks.
        /// </summary>
        private static int GetDecksDrawnTotal(GameStats gameStats)
        {
            return gameStats.GetStatByType(GameStatType.DeckDrawnTotal);
        }

        /// <summary>
        /// Returns the largest highestPoints value among built buildings, or 0 when none were
        /// built.
        /// </summary>
        private static int GetMostPointsBuildingAmount(GameStats gameStats)
        {
            int result = 0;

            if (gameStats.builtBuildings.Count > 0)
            {
                BuildingCount buildingCount = gameStats.builtBuildings[0];

                for (int i = 1; i < gameStats.builtBuildings.Count; i++)
                {
                    if (gameStats.builtBuildings[i].highestPoints > buildingCount.highestPoints)
                    {
                        buildingCount = gameStats.builtBuildings[i];
                    }
                }

                result = buildingCount.highestPoints;
            }

            return result;
        }

        /// <summary>
        /// Stored total, not a sum of builtBuildings counts.
        /// </summary>
        private static int GetBuildingCount(GameStats gameStats)
        {
            return gameStats.GetStatByType(GameStatType.BuildingsBuiltTotal);
        }

        /// <summary>
        /// The int cast truncates playTime toward zero.
        /// </summary>
        private static int GetTime(GameStats gameStats)
        {
            return (int)gameStats.playTime;
        }

        private static int GetKeepLevel()
        {
            // Reads the live keep upgrade step, not the GameStats snapshot. It relies on the
            // caller's null check of the game and local player.
            return Game.currentGame.localPlayer.GetCurrentKeepUpgradeStep().keepLevel;
        }

        #endregion
    }
}
