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
                Assert.Contains("text: progressField = 4/5", played);
                Assert.Contains("text: questTitleLocafield = Builder I", played);
                Assert.True(MetaProgression.GetPlayerProfileData().GetThemeExperience(TerraScape.PlayerProfile.ThemeType.Default) >= experience + 50);
                game.Type("key Escape", "click Main Menu", "click positiveButton", "wait 2");
                log = game.Type("click Quests");
                Assert.Contains("text: progressField = 5/5", log);
                Assert.Contains("text: titleField = Builder II", log);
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
