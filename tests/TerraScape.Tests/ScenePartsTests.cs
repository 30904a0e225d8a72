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
        private static readonly string[] NewMediumSquareGame = { "click Free Game", "click Medium Square", "click customSeedInput", "type 4242", "click startButton", "wait 2" };

        private static string Offset(HexCell cell)
        {
            return (cell.Coordinates.X + cell.Coordinates.Z / 2) + " " + cell.Coordinates.Z;
        }

        [Fact]
        public void EachToggleActionTurnsItsOverlayOnAndOffAndShowTellsWhatItMarks()
        {
            using (Start game = new Start())
            {
                game.Type(NewMediumSquareGame);
                HexCell[] features = Game.currentGame.hexGrid.cells.Where(c => !c.IsGhostCell && c.CurrentFeatureType != HexCellFeature.None).ToArray();
                string resources = game.Type("action ToggleResources", "show").Split('\n').Single(l => l.StartsWith("overlay: Resources"));
                Assert.Contains("(ResourcesOverlay3D) marks " + features.Length + " cells: ", resources);
                Assert.All(features, c => Assert.Contains(Offset(c) + " " + c.CurrentFeatureType, resources));
                Assert.DoesNotContain("overlay: Resources", game.Type("action ToggleResources", "show"));
                string shown = game.Type("action ToggleGrid", "action ToggleCliffs", "action ToggleBuildings", "action ToggleCellState", "action ToggleSynergies", "show");
                Assert.Contains("overlay: Grid (GridOverlay) on the terrain: _GridOverlayWeight 0.35", shown);
                Assert.Contains("overlay: Cliffs (CliffOverlay) on the terrain: _CliffOverlayWeight 0.35", shown);
                Assert.Contains("overlay: Buildings (BuildingsOverlay) marks 0 cells", shown);
                Assert.Matches("overlay: BuildingSpots \\(BuildableMultiStateCellOverlay\\) marks [1-9]", shown);
                Assert.Contains("overlay: BuildingMode (BuildModeOverlay) marks 0 cells", shown);
                Assert.Matches("overlay: BuildingMode \\(BuildModeOverlay\\) marks [1-9]", game.Type("click Tree", "show"));
            }
        }
    }
}
