using System.Linq;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.HintSystem;
using TerraScape.Map;
using TerraScape.Objectives;
using Xunit;

namespace TerraScape.Tests
{
    public class ObjectivesAndHintsTests
    {
        /// <summary>
        /// Script for a new Medium Square free game; each step is split on '|' and typed in order,
        /// and the fixed seed 4242 keeps the map layout the same on every run.
        /// </summary>
        private const string NewMediumSquareGame = "click Free Game|click Medium Square|click customSeedInput|type 4242|click startButton|wait 2";

        private static Start StartGame()
        {
            Start game = new Start();
            game.Type(NewMediumSquareGame.Split('|'));
            return game;
        }

        /// <summary>
        /// A cell is free only if it exists, is neither a ghost cell nor underwater, and has no
        /// feature and no building.
        /// </summary>
        private static bool IsFree(HexCell c) => c != null && !c.IsGhostCell && !c.IsUnderwater && c.CurrentFeatureType == HexCellFeature.None && c.BuildingType == BuildingType.None;

        /// <summary>
        /// Turns the cell's X and Z into the "column row" pair the cell command takes, with Z / 2
        /// as integer division. For example, X = 3 and Z = 4 give "5 4", and X = 2 and Z = 5 give
        /// "4 5".
        /// </summary>
        private static string Offset(HexCell c) => (c.Coordinates.X + c.Coordinates.Z / 2) + " " + c.Coordinates.Z;

        /// <summary>Places trees until the points reach the deck threshold; returns what the program printed.</summary>
        private static string BuildTreesToTheDeckThreshold(Start game)
        {
            string shown = game.Type("click Tree");
            // The free cells are listed before any tree is placed, so the cells that fill up while
            // the loop runs do not change the set it walks.
            foreach (HexCell cell in Game.currentGame.hexGrid.cells.Where(IsFree).ToList())
            {
                // The check comes before each placement, so placing stops at the first tree that
                // makes decks selectable. If the free cells run out first, the loop just ends and
                // the caller's assertion fails.
                if (Game.currentGame.localPlayer.HasSelectableDecks())
                {
                    break;
                }
                shown += game.Type("cell " + Offset(cell));
            }
            return shown + game.Type("wait 2");
        }

        [Fact]
        public void TheDeckHintsShowAtTheDeckThresholdAndInTheSelectionAndEndWhenADeckIsChosenAndTheHistoryHintOnceTheDeckNotificationIsGone()
        {
            using (Start game = StartGame())
            {
                Assert.Contains("text: titleLoca = Draw a Deck", BuildTreesToTheDeckThreshold(game));
                Assert.Contains("text: titleLoca = Choose a Deck", game.Type("click DeckButton"));
                Assert.True(GlobalHintManager.HasHintBeenCompletedById("hint_draw_deck"));
                game.Type("click DeckSelectionButton(Clone)", "wait 2");
                Assert.True(GlobalHintManager.HasHintBeenCompletedById("hint_choose_deck"));
                UpgradeKeep(game);
                // The history hint appears only once the deck notification has gone, which is why
                // this waits 10.
                Assert.Contains("text: titleLoca = Notification History", game.Type("wait 10"));
            }
        }

        [Fact]
        public void AChallengesHintsShowInTurnAndTheHandsHintEndsWithTheFirstBuildingBesideTheKeep()
        {
            using (Start game = new Start())
            {
                Assert.Contains("text: titleLoca = Your Keep", game.Type("click Challenges", "click Challenge_challenge_1", "click Start Challenge", "wait 2"));
                Assert.Null(GlobalHintManager.GetHintByID("hint_placing_buildings"));
                // The keep goes on the first free cell whose six neighbours all exist and are dry,
                // non-ghost land.
                HexCell keep = Game.currentGame.hexGrid.cells.First(c => IsFree(c) && System.Enum.GetValues(typeof(HexDirection)).Cast<HexDirection>().All(d => c.GetNeighbor(d) != null && !c.GetNeighbor(d).IsGhostCell && !c.GetNeighbor(d).IsUnderwater));
                Assert.Contains("text: titleLoca = Challenge Mode", game.Type("click Keep", "cell " + Offset(keep), "wait 2"));
                Assert.Contains("text: titleLoca = Challenge Hand", game.Type("click continueButton", "wait 2"));
                Assert.False(GlobalHintManager.HasHintBeenCompletedById("hint_challenge_hand"));
                // The keep's cell is no longer free, so this is the fourth cell that is still free
                // after the keep was placed.
                Assert.Contains("closed: HintTooltipPanel", game.Type("click Tree", "cell " + Offset(Game.currentGame.hexGrid.cells.Where(IsFree).Skip(3).First()), "wait 2"));
                Assert.True(GlobalHintManager.HasHintBeenCompletedById("hint_challenge_hand"));
            }
        }

        /// <summary>Places trees on the first free cells.</summary>
        private static string PlaceTrees(Start game, int count)
        {
            string shown = game.Type("click Tree");
            foreach (HexCell cell in Game.currentGame.hexGrid.cells.Where(IsFree).Take(count).ToList())
            {
                shown += game.Type("cell " + Offset(cell));
            }
            return shown + game.Type("wait 2");
        }

        [Fact]
        public void TheQuestLogListsTheQuestChainWhoseQuestIsPlayedRewardedAndFollowed()
        {
            using (Start game = new Start())
            {
                string log = game.Type("click Quests", "click Builder I");
                Assert.Contains("text: descriptionField = Place 5 buildings.", log);
                Assert.Contains("text: rewardExperience = 50", log);
                game.Type("click Quests");
                game.Type(NewMediumSquareGame.Split('|'));
                int experience = MetaProgression.GetPlayerProfileData().GetThemeExperience(TerraScape.PlayerProfile.ThemeType.Default);
                string played = PlaceTrees(game, 5);
                // The typed output piles up every printed update, so the 4/5 shown after the
                // fourth tree is still in it after the fifth.
                Assert.Contains("text: progressField = 4/5", played);
                Assert.Contains("text: questTitleLocafield = Builder I", played);
                // The notification may close during the placements or during the extra wait, so
                // both outputs are searched.
                Assert.Contains("closed: QuestCompletedNotification", played + game.Type("wait 3"));
                // The check asks only for at least the quest's 50 experience on top of the earlier
                // value.
                Assert.True(MetaProgression.GetPlayerProfileData().GetThemeExperience(TerraScape.PlayerProfile.ThemeType.Default) >= experience + 50);
                game.Type("key Escape", "click Main Menu", "click positiveButton", "wait 2");
                log = game.Type("click Quests");
                Assert.Contains("text: progressField = 5/5", log);
                Assert.Contains("text: questCompleted = Completed", log);
                Assert.Contains("text: titleField = Builder II", log);
            }
        }

        [Fact]
        public void AGameOnFullLandHoldsTheConfigurationsObjectivesOfEachKind()
        {
            using (Start game = new Start())
            {
                Assert.Contains("text: textField = Highscore: Medium Full Land", game.Type("click Free Game", "click Medium Full Land", "click startButton", "wait 2"));
                foreach (System.Type type in new[] { typeof(QuestObjective), typeof(MapGoalObjective), typeof(AchievementObjective), typeof(GlobalStatObjective), typeof(UnlockObjective), typeof(DescriptiveMapGoalObjective), typeof(MapGoalRequirementObjective), typeof(UnlockMapGoalObjective) })
                {
                    // Calls the static, parameterless generic GetObjectivesOfType<T> for each type
                    // and reads the result as an IList.
                    Assert.NotEmpty((System.Collections.IList)typeof(GlobalObjectiveManager).GetMethod(nameof(GlobalObjectiveManager.GetObjectivesOfType)).MakeGenericMethod(type).Invoke(null, null));
                }
                Assert.Null(GlobalObjectiveManager.GetObjective("quest_builder_2"));
            }
        }

        [Fact]
        public void TheFullLandMapGoalsShowInTheMatchRewardOpenTheNextAndWinTheMap()
        {
            using (Start game = new Start())
            {
                string started = game.Type("click Free Game", "click Medium Full Land", "click startButton", "wait 2");
                Assert.Contains("text: goalDescriptionLoca = Cover the whole land with buildings.", started);
                Assert.Contains("text: dialogText = Cover the whole land with buildings.", started);
                Assert.Contains("text: textField = Place 5 buildings on this land.", started);
                Assert.Contains("text: requirementText = Upgrade your keep once.", started);
                Assert.Contains("closed: ObjectiveDialogPanel", game.Type("click Close Dialog"));
                // Five tree cards are added to the hand before the placing starts.
                Game.currentGame.AddBuilding(BuildingType.Tree, LegendaryBuildingType.None, 5);
                string shown = game.Type("click Tree");
                foreach (HexCell cell in Game.currentGame.hexGrid.cells.Where(IsFree).ToList())
                {
                    // The first goal needs 5 buildings and the next goal 10 more, so placing stops
                    // at 15. That is why the later progress reads 10/10.
                    if (Game.currentGame.localPlayer.GetOwnBuiltBuildings().Count == 15)
                    {
                        break;
                    }
                    // The game must still be running before every placement, so the map cannot be
                    // won before the fifteenth building.
                    Assert.Equal(GameOverState.running, Game.currentGame.localPlayer.GetGameOverState());
                    shown += game.Type("cell " + Offset(cell));
                    // This is checked after placing. The wait lets the first goal's reward, one
                    // Raise Elevation card, and the next goal's text appear.
                    if (Game.currentGame.localPlayer.GetOwnBuiltBuildings().Count == 5)
                    {
                        shown += game.Type("wait 2");
                        Assert.Equal(1, Game.currentGame.localPlayer.GetCurrentSelectableExtraCardCount(ExtraCardType.RaiseElevation));
                        Assert.Contains("text: textField = Place 10 more buildings on this land.", shown);
                    }
                }
                shown += game.Type("wait 2");
                Assert.Contains("text: progressField = 10/10", shown);
                Assert.Contains("text: dialogText = The land is built up: the map is won.", shown);
                Assert.Equal(GameOverState.ScenarioJustWon, Game.currentGame.localPlayer.GetGameOverState());
            }
        }

        [Fact]
        public void AKeepOnFullLandClearsForestsWithoutLosingItsUpgradeMeetsTheRequirementAndACardOnTheEighthForestLosesTheMap()
        {
            using (Start game = new Start())
            {
                string started = game.Type("click Free Game", "click Medium Full Land", "click customSeedInput", "type 4242", "click startButton", "wait 2", "click Close Dialog");
                Assert.Contains("text: textField = Play cards on 8 forests and the map is lost.", started);
                Assert.Contains("text: completionText = Score", started);
                Assert.Contains("text: amountField = 10", started);
                // Gives the hand one keep card to place.
                Game.currentGame.AddBuilding(BuildingType.Keep, LegendaryBuildingType.None, 1);
                // The fixed cell relies on the map made by seed 4242. Placing the keep there
                // already counts 3 of the 8 forests.
                Assert.Contains("text: progressField = 3/8", game.Type("click Keep", "cell 5 9", "wait 2"));
                Assert.Equal(GameOverState.running, Game.currentGame.localPlayer.GetGameOverState());
                int points = Game.currentGame.localPlayer.GetCurrentPoints();
                game.Type("click KeepButton", "click DeckTreeButton_Medieval", "click Confirm", "wait 2");
                // The upgrade adds the map's additionalPoints for KeepUpgrades[1] plus the 10
                // shown earlier as amountField. The keep placed on forests must not lose this
                // upgrade.
                Assert.Equal(points + Game.currentGame.currentMapInfo.KeepUpgrades[1].additionalPoints + 10, Game.currentGame.localPlayer.GetCurrentPoints());
                Assert.Empty(UnityEngine.Object.FindObjectsOfType<UiMapGoalObjective>());
                string shown = game.Type("click Tree");
                // 3 forests counted by the keep plus these 5 make 8, the number that loses the
                // map.
                foreach (HexCell cell in Game.currentGame.hexGrid.cells.Where(c => !c.IsGhostCell && !c.IsUnderwater && c.CurrentFeatureType == HexCellFeature.Forest).Take(5).ToList())
                {
                    // The game must still be running before each card, so the loss comes only with
                    // the eighth forest.
                    Assert.Equal(GameOverState.running, Game.currentGame.localPlayer.GetGameOverState());
                    shown += game.Type("cell " + Offset(cell));
                }
                shown += game.Type("wait 2");
                Assert.Contains("text: dialogText = Cards were played on eight forests: the map is lost.", shown);
                Assert.Equal(GameOverState.SPLost, Game.currentGame.localPlayer.GetGameOverState());
            }
        }

        /// <summary>Places a keep and upgrades it once, choosing the medieval deck.</summary>
        private static void UpgradeKeep(Start game)
        {
            HexCell keep = Game.currentGame.hexGrid.cells.First(c => IsFree(c) && System.Enum.GetValues(typeof(HexDirection)).Cast<HexDirection>().All(d => c.GetNeighbor(d) != null && !c.GetNeighbor(d).IsGhostCell && !c.GetNeighbor(d).IsUnderwater));
            // Gives the hand one keep card, so the placement does not depend on the cards drawn.
            Game.currentGame.AddBuilding(BuildingType.Keep, LegendaryBuildingType.None, 1);
            game.Type("click Keep", "cell " + Offset(keep), "wait 2", "click KeepButton", "click DeckTreeButton_Medieval", "click Confirm", "wait 2");
        }

        [Fact]
        public void TheFirstKeepUpgradeWritesItsAchievementToSteam()
        {
            using (Start game = StartGame())
            {
                // Environment.GetEnvironmentVariable returns null when TERRASCAPE_DATA is not set,
                // and Path.Combine then throws.
                string stats = System.IO.Path.Combine(System.Environment.GetEnvironmentVariable("TERRASCAPE_DATA"), "steam", "stats", Steamworks.SteamUser.GetSteamID().m_SteamID + ".json");
                // The precondition is that the file is either missing or does not yet hold the
                // achievement.
                Assert.False(System.IO.File.Exists(stats) && System.IO.File.ReadAllText(stats).Contains("ACH_UPGRADE_KEEP"));
                UpgradeKeep(game);
                Assert.Contains("ACH_UPGRADE_KEEP", System.IO.File.ReadAllText(stats));
            }
        }

        [Fact]
        public void ClosingTheGoalDialogClickingAnObjectAndDestroyingABuildingWriteTheirAchievements()
        {
            using (Start game = new Start())
            {
                string stats = System.IO.Path.Combine(System.Environment.GetEnvironmentVariable("TERRASCAPE_DATA"), "steam", "stats", Steamworks.SteamUser.GetSteamID().m_SteamID + ".json");
                game.Type("click Free Game", "click Medium Full Land", "click startButton", "wait 2");
                // ReadAllText throws if starting the game has not already created the stats file.
                Assert.DoesNotContain("ACH_READ_GOAL", System.IO.File.ReadAllText(stats));
                game.Type("click Close Dialog", "wait 2");
                Assert.Contains("ACH_READ_GOAL", System.IO.File.ReadAllText(stats));
                // The cell is chosen by the game's own buildability check for a tree, not by
                // IsFree.
                string tree = Offset(Game.currentGame.hexGrid.cells.First(c => Game.currentGame.CheckBuildable(Configurations._configs.buildings.GetBuildingByType(BuildingType.Tree), c)));
                // After deselecting, clicking the tree's cell again clicks the placed object.
                game.Type("click Tree", "cell " + tree, "wait 2", "action Deselect", "wait", "cell " + tree, "wait 2");
                Assert.Contains("ACH_CLICK_OBJECT", System.IO.File.ReadAllText(stats));
                Assert.DoesNotContain("ACH_DESTROY_BUILDING", System.IO.File.ReadAllText(stats));
                // The Mine card played on the tree's cell destroys the building there.
                Game.currentGame.AddExtra(ExtraCardType.Mine, 1);
                game.Type("wait", "click Mine", "cell " + tree, "wait 2");
                Assert.Contains("ACH_DESTROY_BUILDING", System.IO.File.ReadAllText(stats));
            }
        }

        [Fact]
        public void TheProfileShowsTheStatisticsAfterAGame()
        {
            using (Start game = StartGame())
            {
                UpgradeKeep(game);
                string profile = game.Type("key Escape", "click Main Menu", "click positiveButton", "wait 2", "click PlayerProfileMenuItem");
                Assert.Contains("text: UpgradedKeep = 1", profile);
                Assert.Contains("text: TerraCount = 0", profile);
                Assert.Contains("text: TotalGoldChallengeMapRanking = 0", profile);
                Assert.Contains("text: titleField = Keeper", game.Type("click Quests"));
            }
        }

        [Fact]
        public void TheRulerTitleIsLockedInAFreshProfileAndOpensOnceTheKeeperQuestIsCompleted()
        {
            using (Start game = new Start())
            {
                Assert.DoesNotContain("text: titleLocaField = Ruler", game.Type("click PlayerProfileMenuItem", "click Titles", "click Ruler"));
                game.Type("click PlayerProfileMenuItem");
                // a keep upgraded in a game opens the quest Keeper; in the next game the end of the game turns the points into the keep's second upgrade
                foreach (bool second in new[] { false, true })
                {
                    game.Type(NewMediumSquareGame.Split('|'));
                    UpgradeKeep(game);
                    if (second)
                    {
                        // Adds 300 points through the console and then finishes the game.
                        game.Type("action Console", "type points add 300", "key Enter", "wait 2", "click Finish Game", "click positiveButton", "wait 3");
                    }
                    game.Type("key Escape", "click Main Menu", "click positiveButton", "wait 2");
                }
                Assert.True(MetaProgression.IsObjectiveCompleted("quest_keeper"));
                Assert.Contains("text: titleLocaField = Ruler", game.Type("click PlayerProfileMenuItem", "click Titles", "click Ruler"));
            }
        }

        [Fact]
        public void TheGlossaryButtonOpensAndClosesTheGlossary()
        {
            using (Start game = StartGame())
            {
                Assert.Contains("opened: GlossaryPanel", game.Type("click Glossary"));
                Assert.Contains("closed: GlossaryPanel", game.Type("click Glossary"));
            }
        }
    }
}
