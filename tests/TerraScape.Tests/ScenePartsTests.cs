using System.Linq;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Map;
using Xunit;

namespace TerraScape.Tests
{
    /// <summary>The parts of the game and menu scenes that show what the game computed: overlays, end of game, rankings, leaderboards, tooltips, hints, banners, news.</summary>
    public class ScenePartsTests
    {
        /// <summary>
        /// The fixed seed 4242 makes every run build the same map.
        /// </summary>
        private static readonly string[] NewMediumSquareGame = { "click Free Game", "click Medium Square", "click customSeedInput", "type 4242", "click startButton", "wait 2" };

        private static string Offset(HexCell cell)
        {
            // This gives the column and row the commands take. The column is X plus Z/2 in integer
            // division, so X 3, Z 5 gives "5 5".
            return (cell.Coordinates.X + cell.Coordinates.Z / 2) + " " + cell.Coordinates.Z;
        }

        [Fact]
        public void EachToggleActionTurnsItsOverlayOnAndOffAndShowTellsWhatItMarks()
        {
            using (Start game = new Start())
            {
                game.Type(NewMediumSquareGame);
                HexCell[] features = Game.currentGame.hexGrid.cells.Where(c => !c.IsGhostCell && c.CurrentFeatureType != HexCellFeature.None).ToArray();
                // Only the one line of the show output that describes the resources overlay is
                // kept.
                string resources = game.Type("action ToggleResources", "show").Split('\n').Single(l => l.StartsWith("overlay: Resources (ResourcesOverlay2D) marks "));
                // a label shows over each feature on the screen
                Assert.All(features, c => Assert.Equal(new UnityEngine.Rect(0f, 0f, UnityEngine.Screen.width, UnityEngine.Screen.height).Contains(TerraScape.Host.Runner.CellScreenPoint(c.Coordinates.X + c.Coordinates.Z / 2, c.Coordinates.Z)), (resources + ",").Contains(" " + Offset(c) + " " + c.CurrentFeatureType + ",")));
                // A second ToggleResources turns the overlay off.
                Assert.DoesNotContain("overlay: Resources (ResourcesOverlay2D)", game.Type("action ToggleResources", "show"));
                string shown = game.Type("action ToggleGrid", "action ToggleCliffs", "action ToggleBuildings", "action ToggleCellState", "action ToggleSynergies", "show");
                Assert.Contains("overlay: Grid (GridOverlay) on the terrain: _GridOverlayWeight 0.35", shown);
                Assert.Contains("overlay: Cliffs (CliffOverlay) on the terrain: _CliffOverlayWeight 0.35", shown);
                // No buildings have been placed yet, so the buildings overlay marks no cells.
                Assert.Contains("overlay: Buildings (BuildingsOverlay) marks 0 cells", shown);
                Assert.Matches("overlay: BuildingSpots \\(BuildableMultiStateCellOverlay\\) marks [1-9]", shown);
                Assert.Contains("overlay: BuildingMode (BuildModeOverlay) marks 0 cells", shown);
                // The build-mode overlay only marks cells once a card is selected.
                Assert.Matches("overlay: BuildingMode \\(BuildModeOverlay\\) marks [1-9]", game.Type("click Tree", "show"));
            }
        }

        [Fact]
        public void AFinishedGameShowsItsStatisticsAndTheExperienceOfItsBuildings()
        {
            using (Start game = new Start())
            {
                game.Type(NewMediumSquareGame);
                game.Type("click Tree");
                // Two trees on forest cells must give exactly two buildings built.
                foreach (HexCell cell in Game.currentGame.hexGrid.cells.Where(c => !c.IsGhostCell && !c.IsUnderwater && c.CurrentFeatureType == HexCellFeature.Forest).Take(2).ToArray())
                {
                    game.Type("cell " + Offset(cell));
                }
                string shown = game.Type("click Finish Game", "click positiveButton", "wait 5");
                int built = Game.currentGame.localPlayer.GetGameStats().GetStatByType(GameStatType.BuildingsBuiltTotal);
                Assert.Equal(2, built);
                Assert.Matches("text: playerLevelField = [1-9]", shown);
                Assert.Contains("text: mergedBuildingsLoca = Buildings Built", shown);
                Assert.Contains("text: mergedBuildingsCountField = 2", shown);
                // The experience shown is the per-building reward times the two buildings.
                Assert.Contains("text: mergedBuildingsExpField = " + 2 * Configurations._configs.rewardXPs.GetRewardByType(GameStatType.BuildingsBuiltTotal).xp, shown);
                Assert.Contains("text: nextLevelField = 2\ntext: rewardTitle = Builder\n", shown);
                // The statistics stay hidden until Toggle Statistics is clicked.
                Assert.DoesNotContain("statName", shown);
                string statistics = game.Type("click Toggle Statistics");
                Assert.Contains("text: statName = Buildings Built\ntext: statValue = 2\n", statistics);
                Assert.Contains("text: statName = Most Built Building\ntext: statValue = Tree\n", statistics);
            }
        }

        [Fact]
        public void TheMedalRankShowsDuringAChallengeAndANoticeAndItsMedalXpWhenEachMedalIsReached()
        {
            using (Start game = new Start())
            {
                string shown = game.Type("click Challenges", "click Challenge_challenge_1", "click Start Challenge", "wait 2", "click Tree");
                Assert.DoesNotContain("medalRank", shown);
                // challenge_1: Bronze at 10 points, Silver at 20, Gold at 30; each medal up to the one reached earns its experience once
                foreach (HexCell cell in Game.currentGame.hexGrid.cells.Where(c => !c.IsGhostCell && !c.IsUnderwater && c.CurrentFeatureType == HexCellFeature.Forest).Take(6).ToArray())
                {
                    shown += game.Type("cell " + Offset(cell));
                    int points = Game.currentGame.localPlayer.playerData.points;
                    MapRanking medal = points >= 30 ? MapRanking.Gold : points >= 20 ? MapRanking.Silver : points >= 10 ? MapRanking.Bronze : MapRanking.None;
                    Assert.Equal(medal, TerraScape.UI.MapRankingManager.GetCurrentMapRanking());
                    // The index assumes the medal values run None, Bronze, Silver, Gold as 0 to 3.
                    // The totals are cumulative, so Silver gives 50 + 100 = 150.
                    Assert.Equal(new[] { 0, 50, 150, 350 }[(int)medal], GameOver.receivedMedalXp);
                }
                // Six forest trees must reach Gold, or not every medal's text would be checked.
                Assert.True(Game.currentGame.localPlayer.playerData.points >= 30);
                foreach (string medal in new[] { "Bronze", "Silver", "Gold" })
                {
                    Assert.Contains("text: medalRank = " + medal, shown);
                    Assert.Contains("text: notice = " + medal + " medal reached", shown);
                }
            }
        }

        [Fact]
        public void ACardDraggedOntoAnotherTakesItsPlaceAndTheSortActionPutsTheHandInDeckOrder()
        {
            using (Start game = new Start())
            {
                Assert.Contains("hand: Keep, Tree, Lumberjack, Hunter, Recycle", game.Type("click Challenges", "click Challenge_challenge_1", "click Start Challenge", "wait 2", "show"));
                // A card dragged left lands in its target's place, and the target and the cards
                // after it shift right.
                Assert.Contains("hand: Hunter, Keep, Tree, Lumberjack, Recycle", game.Type("drag Hunter onto Keep", "show"));
                // Dragged right, Keep leaves its slot and lands just after Lumberjack.
                Assert.Contains("hand: Hunter, Tree, Lumberjack, Keep, Recycle", game.Type("drag Keep onto Lumberjack", "show"));
                // the keep first, then each deck's buildings in the deck's order, then the special cards
                Assert.Contains("hand: Keep, Tree, Lumberjack, Hunter, Recycle", game.Type("action SortCards", "show"));
            }
        }

        [Fact]
        public void PointingAtACellShowsItsTooltip()
        {
            using (Start game = new Start())
            {
                game.Type(NewMediumSquareGame);
                HexCell forest = Game.currentGame.hexGrid.cells.First(c => !c.IsGhostCell && c.CurrentFeatureType == HexCellFeature.Forest);
                string shown = game.Type("point " + Offset(forest), "wait 2");
                Assert.Contains("opened: WorldTooltipPanel", shown);
                // (?i) ignores case, because the biome value's name and the shown text may differ
                // in case.
                Assert.Matches("(?i)text: tooltipBiomeName = Biome: " + forest.CurrentBiome + "\n", shown);
                Assert.Contains("text: tooltipFeatureName = Feature: Forest", shown);
                // the pointer on a control hides the tooltip; back on the cell, the tooltip shows again
                Assert.Contains("closed: WorldTooltipPanel", game.Type("point BuildingsPanel"));
                Assert.Contains("opened: WorldTooltipPanel", game.Type("point " + Offset(forest), "wait 2"));
            }
        }

        [Fact]
        public void APingOffTheScreenShowsItsArrowAtTheScreensEdge()
        {
            using (Start game = new Start())
            {
                game.Type(NewMediumSquareGame);
                // No edge hint shows while the ping is on the screen.
                Assert.DoesNotContain("pingHint", game.Type("click MarkerPing", "cell 2 2", "wait 1"));
                PositionHint arrow = UnityEngine.Object.FindObjectsOfType<PositionHint>().Single();
                // Zooming and moving the camera push cell 2 2 below the screen's bottom edge.
                string shown = game.Type("hold CameraZoom 0 1", "hold CameraMove 1 1", "hold CameraMove 1 1");
                UnityEngine.Vector2 ping = TerraScape.Host.Runner.CellScreenPoint(2, 2);
                Assert.True(ping.y < 0f);
                Assert.Contains("text: pingHint = Ping", shown);
                // The arrow sits 50 pixels in from the bottom edge and is kept 50 pixels from each
                // side. With a 1920-wide screen, a ping at x 2000 gives x 1870.
                Assert.Equal(new UnityEngine.Vector3(UnityEngine.Mathf.Clamp(ping.x, 50f, UnityEngine.Screen.width - 50f), 50f, 0f), arrow.transform.position);
            }
        }

        [Fact]
        public void APlacedKeepCarriesThePlayersBanner()
        {
            using (Start game = new Start())
            {
                game.Type(NewMediumSquareGame);
                HexCell keep = Game.currentGame.hexGrid.cells.First(c => !c.IsGhostCell && !c.IsUnderwater && c.CurrentFeatureType == HexCellFeature.None
                    && System.Enum.GetValues(typeof(HexDirection)).Cast<HexDirection>().All(d => c.GetNeighbor(d) != null && !c.GetNeighbor(d).IsGhostCell && !c.GetNeighbor(d).IsUnderwater));
                game.Type("action Console", "type buildings add Keep", "key Enter", "click Keep", "cell " + Offset(keep), "wait 3");
                TerraScape.PlayerProfile.MetaBannerData banner = Game.currentGame.localPlayer.GetMetaBannerData();
                UnityEngine.Renderer[] flags = keep.placedBuilding.GetComponentsInChildren<TerraScape.PlayerProfile.PlayerBanner3D>().Select(b => b.GetComponent<UnityEngine.Renderer>()).ToArray();
                // A placed keep carries two banner flags.
                Assert.Equal(2, flags.Length);
                Assert.All(flags, f => Assert.Equal(banner.GetCurrentBannerColor(PlayerConfig.PlayerBannerCategoryType.Flag), f.material.GetColor("_FlagColor")));
                Assert.All(flags, f => Assert.Equal(banner.GetCurrentBannerColor(PlayerConfig.PlayerBannerCategoryType.Symbol), f.material.GetColor("_SymbolColor")));
            }
        }

        [Fact]
        public void TheNewGamePanelAndTheWeeklyPanelListAnotherPlayersLeaderboardEntries()
        {
            string steam = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "terrascape-steam-" + System.Guid.NewGuid().ToString("N"));
            // Both players' starts below use this folder. The finally block clears the variable.
            System.Environment.SetEnvironmentVariable("TERRASCAPE_STEAM_DIR", steam);
            try
            {
                // A fixed server time makes both players see the same weekly challenge.
                using (ChallengeTests.TimeServer server = new ChallengeTests.TimeServer("Wed, 14 Jan 2026 12:00:00 GMT"))
                {
                    System.Environment.SetEnvironmentVariable("TERRASCAPE_STEAM_NAME", "Anna");
                    // Distinct IDs make the leaderboard treat Anna and Ben as two players.
                    System.Environment.SetEnvironmentVariable("TERRASCAPE_STEAM_ID", "76561198000000201");
                    using (Start anna = new Start(connectivityHost: server.Address))
                    {
                        anna.Type(NewMediumSquareGame);
                        // Finishing the free game enters Anna's score on Medium Square's
                        // leaderboard.
                        PlaceATreeAndReturn(anna, "click Finish Game", "click positiveButton", "wait 3");
                        WaitFor(anna, "titleTextField", "click Weekly Challenge");
                        anna.Type("click Start Weekly Challenge", "wait 2");
                        PlaceATreeAndReturn(anna);
                        // her score is on the leaderboard once her list shows it
                        WaitFor(anna, "topPlayerName = 1. Anna", "click Weekly Challenge");
                    }
                    System.Environment.SetEnvironmentVariable("TERRASCAPE_STEAM_NAME", "Ben");
                    System.Environment.SetEnvironmentVariable("TERRASCAPE_STEAM_ID", "76561198000000202");
                    using (Start ben = new Start(connectivityHost: server.Address))
                    {
                        string entries = ben.Type("click Free Game", "click Medium Square", "wait 2");
                        // Ben has played nothing, so Anna's entry is first.
                        Assert.Contains("text: entryRank = #1\ntext: entryName = Anna\ntext: entryScore = ", entries);
                        Assert.Contains("text: entryStatName = Buildings Built\ntext: entryStatValue = 1\n", entries);
                        Assert.Matches("text: topPlayerName = 1. Anna\ntext: topPlayerScore = [1-9]", WaitFor(ben, "topPlayerName = 1. Anna", "click Weekly Challenge"));
                    }
                }
            }
            finally
            {
                foreach (string name in new[] { "TERRASCAPE_STEAM_DIR", "TERRASCAPE_STEAM_ID", "TERRASCAPE_STEAM_NAME" })
                {
                    // Setting a variable to null removes it, so later tests start without these
                    // values.
                    System.Environment.SetEnvironmentVariable(name, null);
                }
            }
        }

        /// <summary>Places a tree on a forest, ends the game with the given lines and returns to the main menu.</summary>
        private static void PlaceATreeAndReturn(Start game, params string[] end)
        {
            game.Type("click Tree", "cell " + Offset(Game.currentGame.hexGrid.cells.First(c => !c.IsGhostCell && !c.IsUnderwater && c.CurrentFeatureType == HexCellFeature.Forest)));
            game.Type(end);
            game.Type("key Escape", "click Main Menu", "click positiveButton", "wait 2");
        }

        /// <summary>Types the line and waits (the network's answer takes real time) until the text shows.</summary>
        private static string WaitFor(Start game, string text, string line)
        {
            string shown = game.Type(line);
            // The loop waits up to 50 rounds of 100 ms of real time. On timeout it returns what it
            // has, and the caller's assertion fails.
            for (int i = 0; i < 50 && !shown.Contains(text); i++)
            {
                System.Threading.Thread.Sleep(100);
                shown += game.Type("wait 0.1");
            }
            return shown;
        }

        [Fact]
        public void TheMainMenuShowsTheNewsTheVersionAndOnlineTheWeeklyChallengesNewsAndAScenarioShowsItsGoal()
        {
            using (ChallengeTests.TimeServer server = new ChallengeTests.TimeServer("Wed, 14 Jan 2026 12:00:00 GMT"))
            using (Start game = new Start(connectivityHost: server.Address))
            {
                // Output adds the text shown before this call, such as the menu drawn at start.
                string menu = WaitFor(game, "newsTopPlayerName", "wait 0.1") + game.Output;
                Assert.Contains("text: newsLabel = News", menu);
                Assert.Contains("text: versionNumber = " + UnityEngine.Application.version, menu);
                Assert.Contains("text: titleTextField = ", menu);
                // With no leaderboard entry yet, the name shows as a dash after the rank.
                Assert.Contains("text: newsTopPlayerName = 1.  -", menu);
                string scenario = game.Type("click Free Game", "click Medium Full Land");
                Assert.Contains("text: goalDescriptionLoca = Cover the whole land with buildings.", scenario);
                Assert.Contains("text: scenarioText = Cover the whole land with buildings.", game.Type("click startButton", "wait 2", "action RatingPanel"));
                // the closed rating's points are no longer on the screen
                Assert.DoesNotContain("currentPointsTextfield", game.Type("action RatingPanel", "show"));
            }
        }
    }
}
