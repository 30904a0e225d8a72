using System.Linq;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Map;
using Xunit;

namespace TerraScape.Tests
{
    public class GameTests
    {
        private const string NewMediumSquareGame = "click Free Game|click Medium Square|click customSeedInput|type 4242|click startButton|wait 2";

        private static string StartGame(Start game)
        {
            return game.Type(NewMediumSquareGame.Split('|'));
        }

        [Fact]
        public void ANewFreeGameGeneratesTheChosenMap()
        {
            using (Start game = new Start())
            {
                string shown = StartGame(game);
                Assert.Contains("scene: Game", shown);
                Assert.Equal("4242", GameData.loadedData.GetCurrentSeedString());
                Assert.Equal(MapSize.MEDIUM, GameData.loadedData.GetCurrentMapSize());
                Assert.Equal(MapShape.Square, GameData.loadedData.GetCurrentMapShape());
                HexCell[] land = Game.currentGame.hexGrid.cells.Where(c => !c.IsGhostCell && !c.IsUnderwater).ToArray();
                Assert.NotEmpty(land);
                Assert.True(land.Select(c => c.CurrentBiome).Distinct().Count() > 1);
                Assert.Contains(land, c => c.CurrentFeatureType != HexCellFeature.None);
            }
        }

        [Fact]
        public void WithTheDebugOptionWFCOnANewGamesMapIsAWholeWFCMap()
        {
            using (Start game = new Start())
            {
                game.Type("click Debug Options", "click WFC", "click closeButton");
                StartGame(game);
                HexGrid grid = Game.currentGame.hexGrid;
                Assert.Equal(grid.chunkCountX * grid.chunkCountZ * HexMetrics.ChunkSizeX * HexMetrics.ChunkSizeZ, grid.cells.Length);
                Assert.All(grid.cells, c => Assert.Same(grid.GetCell(c.Coordinates), c));
                HexCell[] map = grid.cells.Where(c => !c.IsGhostCell).ToArray();
                Assert.DoesNotContain(map, c => c.CurrentBiome == HexCellBiome.DeepWater || c.chunk == null);
                Assert.Contains(map, c => c.CurrentBiome == HexCellBiome.SandA && !c.IsUnderwater);
            }
        }

        [Fact]
        public void ABuildingIsRefusedOnWaterAndOnLandScoresThePointsItsPreviewShowed()
        {
            using (Start game = new Start())
            {
                StartGame(game);
                HexCell water = Game.currentGame.hexGrid.cells.First(c => !c.IsGhostCell && c.IsUnderwater);
                HexCell cell = Game.currentGame.hexGrid.cells.First(c => !c.IsGhostCell && !c.IsUnderwater && c.CurrentFeatureType == HexCellFeature.None && c.BuildingType == BuildingType.None);
                int x = cell.Coordinates.X + cell.Coordinates.Z / 2, z = cell.Coordinates.Z;
                game.Type("click Tree", "cell " + (water.Coordinates.X + water.Coordinates.Z / 2) + " " + water.Coordinates.Z);
                Assert.Equal(BuildingType.None, water.BuildingType);
                Assert.Equal(0, Game.currentGame.localPlayer.playerData.points);
                string preview = game.Type("point " + x + " " + z);
                string total = preview.Split('\n').Last(l => l.StartsWith("text: totalAmountField = ")).Substring("text: totalAmountField = ".Length).Trim();
                string placed = game.Type("cell " + x + " " + z);
                Assert.Equal(BuildingType.Tree, cell.BuildingType);
                Assert.Equal(int.Parse(total), Game.currentGame.localPlayer.playerData.points);
                Assert.Contains("text: currentPoints = " + total, placed);
            }
        }

        [Fact]
        public void ThePauseMenuReturnsToTheMainMenu()
        {
            using (Start game = new Start())
            {
                StartGame(game);
                Assert.Contains("opened: EscMenuPanel", game.Type("key Escape"));
                game.Type("click Main Menu");
                Assert.Contains("scene: MainMenu", game.Type("click positiveButton", "wait 2"));
            }
        }
    }
}
