using System.Linq;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.HintSystem;
using TerraScape.Map;
using Xunit;

namespace TerraScape.Tests
{
    public class ObjectivesAndHintsTests
    {
        private const string NewMediumSquareGame = "click Free Game|click Medium Square|click customSeedInput|type 4242|click startButton|wait 2";

        private static Start StartGame()
        {
            Start game = new Start();
            game.Type(NewMediumSquareGame.Split('|'));
            return game;
        }

        private static bool IsFree(HexCell c) => c != null && !c.IsGhostCell && !c.IsUnderwater && c.CurrentFeatureType == HexCellFeature.None && c.BuildingType == BuildingType.None;

        private static string Offset(HexCell c) => (c.Coordinates.X + c.Coordinates.Z / 2) + " " + c.Coordinates.Z;

        /// <summary>Places trees until the points reach the deck threshold; returns what the program printed.</summary>
        private static string BuildTreesToTheDeckThreshold(Start game)
        {
            string shown = game.Type("click Tree");
            foreach (HexCell cell in Game.currentGame.hexGrid.cells.Where(IsFree).ToList())
            {
                if (Game.currentGame.localPlayer.HasSelectableDecks())
                {
                    break;
                }
                shown += game.Type("cell " + Offset(cell));
            }
            return shown + game.Type("wait 2");
        }

        [Fact]
        public void TheDeckHintsShowAtTheDeckThresholdAndInTheSelectionAndEndWhenADeckIsChosen()
        {
            using (Start game = StartGame())
            {
                Assert.Contains("text: titleLoca = Draw a Deck", BuildTreesToTheDeckThreshold(game));
                Assert.Contains("text: titleLoca = Choose a Deck", game.Type("click DeckButton"));
                Assert.True(GlobalHintManager.HasHintBeenCompletedById("hint_draw_deck"));
                game.Type("click DeckSelectionButton(Clone)", "wait 2");
                Assert.True(GlobalHintManager.HasHintBeenCompletedById("hint_choose_deck"));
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
