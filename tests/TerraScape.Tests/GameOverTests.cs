using System.Linq;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.HintSystem;
using TerraScape.Leaderboards;
using TerraScape.Map;
using TerraScape.Objectives;
using TerraScape.PlayerProfile;
using TerraScape.Settings;
using Xunit;

namespace TerraScape.Tests
{
    public class GameOverTests
    {
        /// <summary>
        /// The fixed seed 4242 makes the map, the hand and the free cells the same every run.
        /// </summary>
        private const string NewMediumSquareGame = "click Free Game|click Medium Square|click customSeedInput|type 4242|click startButton|wait 2";
        private const string Finish = "click Finish Game|click positiveButton|wait 2";
        private const string BackToTheMenu = "key Escape|click Main Menu|click positiveButton|wait 2";

        /// <summary>
        /// The caller owns the returned game and disposes it with using.
        /// </summary>
        private static Start StartGame()
        {
            Start game = new Start();
            game.Type(NewMediumSquareGame.Split('|'));
            return game;
        }

        private static int Points => Game.currentGame.localPlayer.GetCurrentPoints();

        private static int TreeRecyclePoints => Configurations._configs.buildings.GetBuildingByType(BuildingType.Tree).GetRecyclePoints(LegendaryBuildingType.None);

        private static int Experience => MetaProgression.GetPlayerProfileData().GetThemeExperience(ThemeType.Default);

        /// <summary>Places a tree on the first free land cell.</summary>
        private static void PlaceTree(Start game)
        {
            game.Type("click Tree", "cell " + Offset(Game.currentGame.hexGrid.cells.First(Free)));
        }

        [Fact]
        public void FinishingRecyclesTheHandAndTheRatingShowsTheScoreAndItsLeaderboardRank()
        {
            using (Start game = StartGame())
            {
                Assert.Contains("text: text = Do you want to finish this game now?", game.Type("click Finish Game"));
                string shown = game.Type("click positiveButton", "wait 2");
                // Finishing recycles a hand of five trees. For example, if a tree recycles for 3,
                // the score is 15.
                Assert.Equal(5 * TreeRecyclePoints, Points);
                Assert.Equal(GameOverState.SPCannotBuildWon, Game.currentGame.localPlayer.GetGameOverState());
                Assert.True(CurrentSettings.isOver);
                Assert.Contains("text: currentPointsTextfield = " + Points, shown);
                // The test leaderboard holds only this score, so its rank is #1.
                Assert.Contains("text: leaderboardRank = #1", shown);
                Assert.Contains("text: leaderboardScore = (" + Points + ")", shown);
            }
        }

        [Fact]
        public void TheRatingsMainMenuReturnsToTheMainMenu()
        {
            using (Start game = StartGame())
            {
                game.Type(Finish.Split('|'));
                Assert.Contains("text: heading = Main Menu", game.Type("click Main Menu"));
                Assert.Contains("scene: MainMenu", game.Type("click positiveButton", "wait 2"));
            }
        }

        [Fact]
        public void TheNewGamePanelShowsTheMapsHighscoreAndLeaderboardRankAfterwards()
        {
            using (Start game = StartGame())
            {
                game.Type(Finish.Split('|'));
                int points = Points;
                game.Type(BackToTheMenu.Split('|'));
                string shown = game.Type("click Free Game", "click Medium Square");
                // The output is passed as the failure message so a failed check shows what was on
                // screen.
                Assert.True(shown.Contains("text: highscoreLoca = Highscore: " + points), shown);
                Assert.True(shown.Contains("text: rankField = #1"), shown);
            }
        }

        [Fact]
        public void TheBuildingsBuiltEarnExperienceThatIsKeptInTheMetaProgression()
        {
            using (Start game = StartGame())
            {
                int before = Experience;
                PlaceTree(game);
                game.Type(Finish.Split('|'));
                // Exactly one tree was built, so the experience grows by exactly one building
                // reward.
                int perBuilding = Configurations._configs.rewardXPs.GetAllRewards().First(r => r.gameStatType == GameStatType.BuildingsBuiltTotal).xp;
                Assert.Equal(before + perBuilding, Experience);
                game.Type(BackToTheMenu.Split('|'));
                // The extra 100 exists only in memory. Load replaces it with the saved data,
                // proving the earned experience was written to the save.
                MetaProgression.GetPlayerProfileData().AddThemeExperience(100, ThemeType.Default);
                MetaProgression.Load();
                Assert.Equal(before + perBuilding, Experience);
            }
        }

        [Fact]
        public void AWorseGameKeepsTheMapsHighscore()
        {
            using (new Start())
            {
                GameManager.highscores.AddTierHighscoreData(new TierHighscoreEntryData(MapSize.MEDIUM, MapShape.Square, 50, TierType.One), false);
                // A lower score without a tier must not replace the stored 50 and its tier.
                GameManager.highscores.AddTierHighscoreData(new TierHighscoreEntryData(MapSize.MEDIUM, MapShape.Square, 20, TierType.None), false);
                TierHighscoreEntryData kept = GameManager.highscores.GetTierHighscoreDataForMap(MapSize.MEDIUM, MapShape.Square);
                Assert.Equal(50, kept.highscore);
                Assert.Equal(TierType.One, kept.tier);
            }
        }

        [Fact]
        public void AWorseGameKeepsTheBetterScoreOnTheLeaderboard()
        {
            using (Start game = StartGame())
            {
                PlaceTree(game);
                game.Type(Finish.Split('|'));
                // The best score includes the placed tree; the second game places none, so it
                // scores less.
                int best = Points;
                game.Type(BackToTheMenu.Split('|'));
                game.Type(NewMediumSquareGame.Split('|'));
                game.Type(Finish.Split('|'));
                Assert.True(Points < best);
                int score = 0;
                // Leaderboard requests run through a queue. The callback stores the score, and
                // 'wait 1' gives the queue time to run.
                SteamLeaderboard.AddRequest(() => SteamLeaderboard.GetPlayerRankAndScore(Game.currentGame.currentMapInfo.LeaderboardName, (r, s) => score = s));
                game.Type("wait 1");
                Assert.Equal(best, score);
            }
        }

        [Fact]
        public void ARequestQueuedBehindAnUploadRunsWhenTheUploadIsDone()
        {
            using (Start game = new Start())
            {
                int rank = 0, score = 0;
                // Both requests are queued. The read runs only after the upload is done, so it
                // sees rank 1 with 42.
                SteamLeaderboard.AddRequest(() => SteamLeaderboard.SetScore("leaderboard_test", 42, new[] { 7 }));
                SteamLeaderboard.AddRequest(() => SteamLeaderboard.GetPlayerRankAndScore("leaderboard_test", (r, s) => { rank = r; score = s; }));
                game.Type("wait 1");
                Assert.Equal(1, rank);
                Assert.Equal(42, score);
            }
        }

        [Fact]
        public void AScoreAboveTheLeaderboardsLimitIsNotUploaded()
        {
            using (Start game = new Start())
            {
                bool answered = false;
                int score = 0;
                // The score of 1001 is above the limit of 1000, so it is not uploaded. The read
                // still answers, and a score of 0 or less means nothing was stored.
                SteamLeaderboard.AddRequest(() => SteamLeaderboard.SetValidatedScore("leaderboard_test", 1001, 1000, new[] { 7 }));
                SteamLeaderboard.AddRequest(() => SteamLeaderboard.GetPlayerRankAndScore("leaderboard_test", (r, s) => { answered = true; score = s; }));
                game.Type("wait 1");
                Assert.True(answered);
                Assert.True(score <= 0);
            }
        }

        [Fact]
        public void TheHintOnPlacingBuildingsShowsWithTheHandAndEndsWhenABuildingStands()
        {
            using (Start game = new Start())
            {
                string started = game.Type(NewMediumSquareGame.Split('|'));
                Assert.Contains("opened: HintTooltipPanel", started);
                Assert.Contains("text: titleLoca = Placing Buildings", started);
                string placed = Output(game, () => PlaceTree(game));
                Assert.Contains("closed: HintTooltipPanel", placed);
                Assert.DoesNotContain("titleLoca", game.Type("show"));
                Assert.True(GlobalHintManager.HasHintBeenCompletedById("hint_placing_buildings"));
            }
        }

        [Fact]
        public void ACompletedHintDoesNotShowInTheNextGame()
        {
            using (Start game = StartGame())
            {
                PlaceTree(game);
                game.Type(BackToTheMenu.Split('|'));
                Assert.DoesNotContain("HintTooltipPanel", game.Type(NewMediumSquareGame.Split('|')));
            }
        }

        /// <summary>
        /// Output only grows, so the text after its earlier length is exactly what the action
        /// produced.
        /// </summary>
        private static string Output(Start game, System.Action action)
        {
            int from = game.Output.Length;
            action();
            return game.Output.Substring(from);
        }

        [Fact]
        public void MergingASawmillCompletesItsGlossaryUnlockObjectiveInTheMetaProgression()
        {
            using (Start game = StartGame())
            {
                HexCell center = null, first = null, second = null;
                foreach (HexCell cell in Game.currentGame.hexGrid.cells.Where(Free))
                {
                    // This looks for two neighbours in adjacent directions, d and d + 1 wrapping
                    // around (5 pairs with 0). Both must be free and joined to the center by flat
                    // edges. The center check stops both loops at the first match.
                    for (int d = 0; d < 6 && center == null; d++)
                    {
                        HexCell a = cell.GetNeighbor((HexDirection)d), b = cell.GetNeighbor((HexDirection)((d + 1) % 6));
                        if (Free(a) && Free(b) && cell.GetEdgeType(a) == HexEdgeType.Flat && cell.GetEdgeType(b) == HexEdgeType.Flat)
                        {
                            center = cell;
                            first = a;
                            second = b;
                        }
                    }
                    if (center != null)
                    {
                        break;
                    }
                }
                // The Lumberjack is added to the hand in code, since the hand does not hold one.
                Game.currentGame.AddBuilding(BuildingType.Lumberjack, LegendaryBuildingType.None);
                // Two trees beside the center, then a Lumberjack on the center, merge into a
                // Sawmill.
                game.Type("click Tree", "cell " + Offset(first), "cell " + Offset(second), "click Lumberjack", "cell " + Offset(center), "wait 2");
                Assert.Equal(MergedBuildingType.Sawmill, center.MergedBuildingType);
                Assert.True(GlobalObjectiveManager.GetObjective("glossary_merged_building_sawmill", ObjectiveType.Unlock).IsCompleted);
                // Only the objective of the merged building actually built is completed.
                Assert.False(GlobalObjectiveManager.GetObjective("glossary_merged_building_village", ObjectiveType.Unlock).IsCompleted);
                Assert.True(MetaProgression.IsObjectiveCompleted("glossary_merged_building_sawmill"));
            }
        }

        private static bool Free(HexCell cell)
        {
            return cell != null && !cell.IsGhostCell && !cell.IsUnderwater && cell.CurrentFeatureType == HexCellFeature.None && cell.BuildingType == BuildingType.None;
        }

        private static string Offset(HexCell cell)
        {
            // Offset coordinates are X plus Z/2, rounded toward zero, then Z. For example, X = -1
            // and Z = 6 give '2 6'.
            return (cell.Coordinates.X + cell.Coordinates.Z / 2) + " " + cell.Coordinates.Z;
        }
    }
}
