using System.Collections.Generic;
using System.Linq;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Map;
using Xunit;

namespace TerraScape.Tests
{
    public class InGameTests
    {
        /// <summary>
        /// the fixed seed keeps the map the same on every run, so the cells the tests pick with
        /// First and the counts they assert stay the same; the tests take the starting hand as five
        /// Tree cards
        /// </summary>
        private const string NewMediumSquareGame = "click Free Game|click Medium Square|click customSeedInput|type 4242|click startButton|wait 2";

        /// <summary>
        /// the caller owns the returned game and disposes it, as every test does with using
        /// </summary>
        private static Start StartGame()
        {
            Start game = new Start();
            game.Type(NewMediumSquareGame.Split('|'));
            return game;
        }

        /// <summary>A land cell without feature or building, where a tree can stand.</summary>
        private static bool IsFree(HexCell c)
        {
            // the null check lets a missing neighbour at the map's edge count as not free, which
            // the neighbour lookups below rely on
            return c != null && !c.IsGhostCell && !c.IsUnderwater && c.CurrentFeatureType == HexCellFeature.None && c.BuildingType == BuildingType.None;
        }

        /// <summary>The offset coordinates ("X Z") that the host's lines name a cell by.</summary>
        private static string Offset(HexCell c)
        {
            // axial coordinates to the offset column: X 3, Z 5 gives "5 5", since Z / 2 is integer
            // division
            return (c.Coordinates.X + c.Coordinates.Z / 2) + " " + c.Coordinates.Z;
        }

        /// <summary>
        /// a list taken once, so building on its cells leaves it unchanged while a caller walks it
        /// </summary>
        private static List<HexCell> FreeCells()
        {
            return Game.currentGame.hexGrid.cells.Where(IsFree).ToList();
        }

        /// <summary>A lumberjack (granted as the console and the rewards grant cards) placed with trees on its north-east and east sides: the sawmill's formation.</summary>
        private static HexCell BuildSawmillFormation(Start game)
        {
            // First throws if the seeded map has no cell whose north-east and east neighbours are
            // both free
            HexCell center = Game.currentGame.hexGrid.cells.First(c => IsFree(c) && IsFree(c.GetNeighbor(HexDirection.NE)) && IsFree(c.GetNeighbor(HexDirection.E)));
            // grants the one Lumberjack card placed next
            Game.currentGame.AddBuilding(BuildingType.Lumberjack, LegendaryBuildingType.None, 1);
            // only the north-east tree is placed; the east tree is left to the caller, whose
            // placement completes the formation and starts the merge
            game.Type("click Lumberjack", "cell " + Offset(center), "click Tree", "cell " + Offset(center.GetNeighbor(HexDirection.NE)));
            return center;
        }

        private static int ExtraCards(ExtraCardType type) => Game.currentGame.localPlayer.GetCurrentSelectableExtraCardCount(type);

        private static int Points => Game.currentGame.localPlayer.GetCurrentPoints();

        private static int TreeCards => Game.currentGame.localPlayer.GetCurrentSelectableBuildingCount(BuildingType.Tree, LegendaryBuildingType.None);

        /// <summary>Places trees one after another until the points reach the given number.</summary>
        private static void BuildTreesUntil(Start game, int points)
        {
            // the Tree card is chosen once and stays chosen across the placements below
            game.Type("click Tree");
            foreach (HexCell cell in FreeCells())
            {
                // points are read before each placement, so the loop stops at the first one that
                // reaches the target and may pass it; if free cells run out first it returns short
                // of it
                if (Points >= points)
                {
                    break;
                }
                game.Type("cell " + Offset(cell));
            }
            game.Type("wait 2");
        }

        [Fact]
        public void ReachingTheDeckThresholdOffersADeckWhoseCardsJoinTheHand()
        {
            using (Start game = StartGame())
            {
                // 20 points is the deck threshold the tests below depend on
                BuildTreesUntil(game, 20);
                Assert.Equal(1, Game.currentGame.localPlayer.GetNumberOfLeftDeckSelections());
                int trees = TreeCards;
                Assert.Contains("opened: DeckSelectionPanel", game.Type("click DeckButton"));
                // without an upgraded keep the panel offers no special-card buttons, unlike the
                // keep test, which picks one
                Assert.Empty(UnityEngine.Object.FindObjectsOfType<TerraScape.UI.ExtraSelectionButton>());
                string chosen = game.Type("click DeckSelectionButton(Clone)");
                Assert.Contains("closed: DeckSelectionPanel", chosen);
                Assert.True(TreeCards > trees);
                Assert.Contains("text: cardCount = " + TreeCards, chosen);
                Assert.Equal(0, Game.currentGame.localPlayer.GetNumberOfLeftDeckSelections());
            }
        }

        [Fact]
        public void ATreeUndoneAndPlacedAgainPastTheDeckThresholdLeavesTheChosenDeckItsCards()
        {
            using (Start game = StartGame())
            {
                BuildTreesUntil(game, 20);
                // the undo takes the points back below the threshold, so the second run crosses it
                // again; the deck chosen after that must still add its cards
                game.Type("action Undo", "wait 2");
                BuildTreesUntil(game, 20);
                int trees = TreeCards;
                game.Type("click DeckButton");
                string chosen = game.Type("click DeckSelectionButton(Clone)");
                Assert.Contains("closed: DeckSelectionPanel", chosen);
                Assert.True(TreeCards > trees);
                Assert.Contains("text: cardCount = " + TreeCards, chosen);
            }
        }

        [Fact]
        public void SpaceAtTheDeckThresholdOpensTheDeckSelection()
        {
            using (Start game = StartGame())
            {
                BuildTreesUntil(game, 20);
                Assert.Contains("opened: DeckSelectionPanel", game.Type("key Space"));
            }
        }

        [Fact]
        public void TheChosenCardsPinnedInfoShowsItsPointsUntilItCloses()
        {
            using (Start game = StartGame())
            {
                string chosen = game.Type("click Tree");
                Assert.Contains("opened: CardInfoStaticPanel", chosen);
                // a Tree card is worth 2 base points
                Assert.Contains("text: basePointsText = +2", chosen);
                Assert.Contains("closed: CardInfoStaticPanel", game.Type("action Deselect"));
                // the card info beside the pointer closes as the pointer leaves the clicked card
                Assert.DoesNotContain("basePointsText", game.Type("point 5 6", "show"));
            }
        }

        [Fact]
        public void RecyclingTheSelectedCardScoresItsRecyclePointsUntilUndone()
        {
            using (Start game = StartGame())
            {
                game.Type("click Tree");
                string recycled = game.Type("action Recycle");
                // read from the config rather than fixed, and required above zero so the equality
                // below cannot pass with nothing scored
                int recyclePoints = Configurations._configs.buildings.GetBuildingByType(BuildingType.Tree).GetRecyclePoints(LegendaryBuildingType.None);
                Assert.True(recyclePoints > 0);
                Assert.Equal(recyclePoints, Points);
                // the starting hand holds five Tree cards; recycling one leaves four
                Assert.Equal(4, TreeCards);
                Assert.Contains("text: cardCount = 4", recycled);
                game.Type("action Undo");
                // the undo returns both the card and the points
                Assert.Equal(5, TreeCards);
                Assert.Equal(0, Points);
            }
        }

        [Fact]
        public void UndoRemovesThePlacedBuildingAndItsPoints()
        {
            using (Start game = StartGame())
            {
                HexCell cell = FreeCells()[0];
                game.Type("click Tree", "cell " + Offset(cell));
                Assert.Equal(BuildingType.Tree, cell.BuildingType);
                Assert.True(Points > 0);
                string undone = game.Type("action Undo");
                Assert.Equal(BuildingType.None, cell.BuildingType);
                Assert.Equal(0, Points);
                Assert.Equal(5, TreeCards);
                Assert.Contains("text: cardCount = 5", undone);
            }
        }

        [Fact]
        public void AMarkerIsPlacedInItsColourAndTheDeleteMarkerRemovesIt()
        {
            using (Start game = StartGame())
            {
                List<HexCell> cells = FreeCells();
                HexCell marked = cells[0];
                game.Type("click MarkerQuestionMark1", "click MarkerColorRed", "cell " + Offset(marked));
                Assert.Equal(MapMarkerType.QuestionMark1, marked.MapMarkerType);
                Assert.NotNull(marked.placedMarker);
                Assert.Contains(Game.currentGame.localPlayer.GetPlacedMarkers(), m => m.markerType == MapMarkerType.QuestionMark1 && m.markerColorType == MapMarkerColorType.Red);
                // the delete tool clears both the cell's marker type and its placed object
                game.Type("click MarkerDelete", "cell " + Offset(marked));
                Assert.Equal(MapMarkerType.None, marked.MapMarkerType);
                Assert.Null(marked.placedMarker);
                game.Type("click MarkerPing", "cell " + Offset(cells[1]));
                // a ping is not kept on the cell; it is found as a spawned object named
                // "Ping(...)" at the cell's position, and Unity's Vector3 == compares
                // approximately
                Assert.Contains(UnityEngine.Object.FindObjectsOfType<TerraScape.Buildings.PlacedBuilding>(), p => p.name.StartsWith("Ping(") && p.transform.position == cells[1].Position);
            }
        }

        [Fact]
        public void ALumberjackBetweenTwoTreesMergesIntoASawmillThatGrantsItsRewards()
        {
            using (Start game = StartGame())
            {
                HexCell center = BuildSawmillFormation(game);
                int before = Points;
                string merged = game.Type("cell " + Offset(center.GetNeighbor(HexDirection.E)), "wait 2");
                MergedBuilding sawmill = Configurations._configs.mergedBuildings.GetMergedBuildingByType(MergedBuildingType.Sawmill);
                Assert.All(new[] { center, center.GetNeighbor(HexDirection.NE), center.GetNeighbor(HexDirection.E) }, c => Assert.Equal(MergedBuildingType.Sawmill, c.MergedBuildingType));
                // at least, not exactly, since the east tree scores its own points besides the
                // reward
                Assert.True(Points >= before + sawmill.PointsReward);
                // the sawmill's rewards include one Plant Tree special card, which shows in the
                // hand
                Assert.Equal(1, ExtraCards(ExtraCardType.PlantTree));
                Assert.Contains("text: cardName = Plant Tree", merged);
            }
        }

        [Fact]
        public void UndoOfTheMergingBuildSplitsTheSawmillAndTakesItsRewardsBack()
        {
            using (Start game = StartGame())
            {
                HexCell center = BuildSawmillFormation(game);
                int before = Points;
                // one undo of the completing build reverts the merge as well
                game.Type("cell " + Offset(center.GetNeighbor(HexDirection.E)), "wait 2", "action Undo", "wait 2");
                Assert.Equal(MergedBuildingType.None, center.MergedBuildingType);
                Assert.Equal(BuildingType.Lumberjack, center.BuildingType);
                Assert.Equal(BuildingType.Tree, center.GetNeighbor(HexDirection.NE).BuildingType);
                Assert.Equal(BuildingType.None, center.GetNeighbor(HexDirection.E).BuildingType);
                // before was read after the lumberjack and the north-east tree, so equality means
                // the east tree's points and the sawmill's reward are both gone
                Assert.Equal(before, Points);
                Assert.Equal(0, ExtraCards(ExtraCardType.PlantTree));
            }
        }

        [Fact]
        public void ASpecialCardPlayedOnACellRaisesOrLowersItAndIsUsedUpUntilUndoneWhichRestoresTheCell()
        {
            using (Start game = StartGame())
            {
                // a thicket by the water, whose biome the elevation's change adjusts
                HexCell cell = Game.currentGame.hexGrid.cells.First(c => IsFree(c) && c.Elevation == 1 && c.CurrentBiome == HexCellBiome.THICKET && c.GetNeighborsThatAreUnderwater(true).Count > 0);
                Game.currentGame.AddExtra(ExtraCardType.RaiseElevation, 1);
                game.Type("click Raise Elevation", "cell " + Offset(cell), "wait 2");
                // the play raises the cell by one level and uses the card up
                Assert.Equal(2, cell.Elevation);
                Assert.Equal(0, ExtraCards(ExtraCardType.RaiseElevation));
                game.Type("action Undo", "wait 2");
                Assert.Equal(1, cell.Elevation);
                // the undo restores the biome as well as the elevation, and gives the card back
                Assert.Equal(HexCellBiome.THICKET, cell.CurrentBiome);
                Assert.Equal(1, ExtraCards(ExtraCardType.RaiseElevation));
                Game.currentGame.AddExtra(ExtraCardType.LowerElevation, 1);
                game.Type("click Lower Elevation", "cell " + Offset(cell), "wait 2");
                // lowered to sea level beside the water, the thicket turns to ocean
                Assert.Equal(HexCellBiome.Ocean, cell.CurrentBiome);
                game.Type("action Undo", "wait 2");
                Assert.Equal(1, cell.Elevation);
                Assert.Equal(HexCellBiome.THICKET, cell.CurrentBiome);
            }
        }

        [Fact]
        public void LoweringALandCellToSeaLevelFloodsIt()
        {
            using (Start game = StartGame())
            {
                // elevation 1, so one lowering reaches 0, sea level
                HexCell cell = Game.currentGame.hexGrid.cells.First(c => IsFree(c) && c.Elevation == 1);
                Game.currentGame.AddExtra(ExtraCardType.LowerElevation, 1);
                game.Type("click Lower Elevation", "cell " + Offset(cell), "wait 2");
                Assert.Equal(0, cell.Elevation);
                Assert.Equal(HexCellBiome.Ocean, cell.CurrentBiome);
            }
        }

        /// <summary>A keep (granted as the console grants it) placed on a cell with land all around.</summary>
        private static void PlaceKeep(Start game)
        {
            // all six neighbours must exist, be real cells and be dry land; First throws if no
            // cell qualifies
            HexCell keep = Game.currentGame.hexGrid.cells.First(c => IsFree(c) && System.Enum.GetValues(typeof(HexDirection)).Cast<HexDirection>().All(d => c.GetNeighbor(d) != null && !c.GetNeighbor(d).IsGhostCell && !c.GetNeighbor(d).IsUnderwater));
            Game.currentGame.AddBuilding(BuildingType.Keep, LegendaryBuildingType.None, 1);
            game.Type("click Keep", "cell " + Offset(keep), "wait 2");
        }

        [Fact]
        public void UpgradingTheKeepScoresItsBonusAndLetsTheDeckSelectionOfferSpecialCards()
        {
            using (Start game = StartGame())
            {
                PlaceKeep(game);
                int before = Points;
                Assert.Contains("opened: DeckTreePanel", game.Type("click KeepButton"));
                // with the gamepad the tree opens on its unlockable deck; Confirm, under the tree, is reached once the deck is picked
                Assert.Contains("selected: DeckTreeButton_Medieval", game.Type("pad dpad 0 -1 0.1", "show"));
                Assert.Contains("selected: Confirm", game.Type("pad buttonSouth", "pad dpad 0 -1 0.1", "show"));
                Assert.Contains("closed: DeckTreePanel", game.Type("pad buttonSouth", "wait 2"));
                Assert.Equal(1, Game.currentGame.localPlayer.GetCurrentKeepLevel());
                // KeepUpgrades is read at index 1, the level just reached, so the bonus follows
                // the map's configuration
                Assert.Equal(before + Game.currentGame.currentMapInfo.KeepUpgrades[1].additionalPoints, Points);
                Assert.Contains(DeckType.Medieval, Game.currentGame.localPlayer.GetUnlockedDecks());

                // with Medieval unlocked, the deck selection at 20 points also offers special
                // cards
                BuildTreesUntil(game, 20);
                game.Type("click DeckButton");
                string chosen = game.Type("click ExtraSelectionButton(Clone)");
                // Single fails unless exactly one special card stack is held
                CardStack extra = Assert.Single(Game.currentGame.localPlayer.GetCurrentSelectableExtraCards());
                Assert.True(extra.count > 0);
                Assert.Contains("closed: DeckSelectionPanel", chosen);
                Assert.Contains("text: cardCount = " + extra.count, chosen);
            }
        }

        [Fact]
        public void TheGamepadOpensTheDeckSelectionOnItsFirstDeckAndTakesTheNextOne()
        {
            using (Start game = StartGame())
            {
                PlaceKeep(game);
                // the upgrade is done by mouse here; only the deck selection below is driven by
                // the gamepad
                game.Type("click KeepButton", "click DeckTreeButton_Medieval", "click Confirm", "wait 2");
                BuildTreesUntil(game, 20);
                int trees = TreeCards;
                // the north button opens the selection on Medieval, the first deck; the right
                // shoulder moves on to Forest, whose pick adds Tree cards
                string opened = game.Type("pad buttonNorth", "show");
                Assert.Contains("opened: DeckSelectionPanel", opened);
                Assert.Contains("text: cardName = Medieval", opened);
                Assert.Contains("selected: DeckSelectionButton(Clone)", opened);
                Assert.Contains("text: cardName = Forest", game.Type("pad rightShoulder"));
                string chosen = game.Type("pad buttonSouth", "wait 2");
                Assert.Contains("closed: DeckSelectionPanel", chosen);
                Assert.True(TreeCards > trees);
                Assert.Contains("text: cardCount = " + TreeCards, chosen);
            }
        }
    }
}
