using System;
using System.IO;
using System.Linq;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Map;
using TerraScape.Settings;
using UnityEngine.UI;
using Xunit;

namespace TerraScape.Tests
{
    public class SaveAndSettingsTests
    {
        private const string NewMediumSquareGame = "click Free Game|click Medium Square|click customSeedInput|type 4242|click startButton|wait 2";

        /// <summary>A new game with a tree placed on a free cell of open land; returns that cell's coordinates.</summary>
        private static HexCoordinates StartAndPlaceTree(Start game)
        {
            game.Type(NewMediumSquareGame.Split('|'));
            HexCell cell = Game.currentGame.hexGrid.cells.First(c => !c.IsGhostCell && !c.IsUnderwater && c.CurrentFeatureType == HexCellFeature.None && c.BuildingType == BuildingType.None);
            string at = (cell.Coordinates.X + cell.Coordinates.Z / 2) + " " + cell.Coordinates.Z;
            game.Type("click Tree", "point " + at, "cell " + at);
            Assert.Equal(BuildingType.Tree, cell.BuildingType);
            return cell.Coordinates;
        }

        private static T Control<T>(string name) where T : UnityEngine.Component
        {
            return UnityEngine.Object.FindObjectsOfType<T>(true).Single(c => c.name == name);
        }

        [Fact]
        public void AGameSavedFromThePauseMenuLoadsFromTheMainMenuAsItWas()
        {
            using (Start game = new Start())
            {
                HexCoordinates tree = StartAndPlaceTree(game);
                int points = Game.currentGame.localPlayer.playerData.points;
                Assert.Contains("text = The game has been saved.", game.Type("key Escape", "click Save"));
                Assert.Contains("descriptionTextLoca = Medium Square - " + points, game.Type("click okayButton", "click Load"));
                game.Type("click closeButton", "click Main Menu", "click positiveButton", "wait 2", "click Continue");
                Assert.Contains("scene: Game", game.Type("click Medium Square", "wait 2"));
                Assert.Equal("4242", GameData.loadedData.GetCurrentSeedString());
                Assert.Equal(BuildingType.Tree, Game.currentGame.hexGrid.GetCell(tree).BuildingType);
                Assert.Equal(points, Game.currentGame.localPlayer.playerData.points);
            }
        }

        [Fact]
        public void LeavingAGameForTheMainMenuSavesIt()
        {
            using (Start game = new Start())
            {
                StartAndPlaceTree(game);
                int points = Game.currentGame.localPlayer.playerData.points;
                game.Type("key Escape", "click Main Menu", "click positiveButton", "wait 2");
                string listed = game.Type("click Continue");
                Assert.Contains("nameText = Medium Square", listed);
                Assert.Contains("descriptionTextLoca = Medium Square - " + points, listed);
            }
        }

        [Fact]
        public void ASaveGoneFromTheDiskWhenPickedLeavesTheMainMenuUncovered()
        {
            using (Start game = new Start())
            {
                game.Type(NewMediumSquareGame.Split('|'));
                game.Type("key Escape", "click Main Menu", "click positiveButton", "wait 2", "click Continue");
                File.Delete(Path.Combine(UnityEngine.Application.persistentDataPath, "saves", "Medium Square.save"));
                string shown = game.Type("click Medium Square", "wait 2", "show");
                Assert.Contains("scene: MainMenu", shown);
                Assert.DoesNotContain("panel: OverlayPanel", shown);
                Assert.DoesNotContain("progressLoca = Loading...", shown);
            }
        }

        [Fact]
        public void SavingOverAnExistingSaveAsksFirstAndNoKeepsIt()
        {
            using (Start game = new Start())
            {
                game.Type(NewMediumSquareGame.Split('|'));
                game.Type("key Escape", "click Save", "click okayButton", "click Continue");
                HexCell cell = Game.currentGame.hexGrid.cells.First(c => !c.IsGhostCell && !c.IsUnderwater && c.CurrentFeatureType == HexCellFeature.None);
                game.Type("click Tree", "cell " + (cell.Coordinates.X + cell.Coordinates.Z / 2) + " " + cell.Coordinates.Z);
                Assert.True(Game.currentGame.localPlayer.playerData.points > 0);
                Assert.Contains("opened: DialogPanel", game.Type("key Escape", "click Save"));
                Assert.Contains("descriptionTextLoca = Medium Square - 0", game.Type("click negativeButton", "click Load"));
            }
        }

        [Fact]
        public void DeletingASaveFromTheMainMenuAsksFirstNoKeepsItAndYesRemovesIt()
        {
            using (Start game = new Start())
            {
                game.Type(NewMediumSquareGame.Split('|'));
                game.Type("key Escape", "click Main Menu", "click positiveButton", "wait 2", "click Continue");
                string save = Path.Combine(UnityEngine.Application.persistentDataPath, "saves", "Medium Square.save");
                Assert.True(File.Exists(save));
                Assert.Contains("text: text = Do you really want to delete this?", game.Type("click deleteButton"));
                game.Type("click negativeButton");
                Assert.True(File.Exists(save));
                game.Type("click deleteButton", "click positiveButton");
                Assert.False(File.Exists(save));
            }
        }

        [Fact]
        public void ACreativeGameIsSavedUnderTheTypedName()
        {
            using (Start game = new Start())
            {
                game.Type("click Free Game", "click Medium Square", "click saveSandboxModeToggle", "click startButton", "wait 2");
                Assert.Equal(GameMode.Sandbox, GameData.loadedData.GetCurrentGameMode());
                Assert.Contains("opened: SavePanel", game.Type("key Escape", "click Save"));
                string saved = game.Type("click newSaveNameInput", "type My Garden", "click newSaveButton");
                Assert.Contains("text = The game has been saved.", saved);
                Assert.Contains("nameText = My Garden", saved);
                Assert.Contains("descriptionTextLoca = Medium Square - Creative Mode", saved);
            }
        }

        [Fact]
        public void AppliedSettingsAreKeptAfterARestart()
        {
            string dataFolder = Path.Combine(Path.GetTempPath(), "terrascape-tests-" + Guid.NewGuid().ToString("N"));
            try
            {
                using (Start game = new Start(dataFolder))
                {
                    game.Type("click Settings", "click languagesDropdown", "click Deutsch", "click cloudsToggle", "click masterVolumeSlider", "key RightArrow", "click targetFpsInput", "type \b", "click Apply");
                }
                using (Start game = new Start(dataFolder))
                {
                    Assert.Equal(LocaLanguage.german, CurrentSettings.currentLanguage);
                    game.Type("click Settings");
                    // a cleared frame-rate field keeps the last rate and the volumes after it are applied too
                    Assert.Equal(0.6f, Control<Slider>("masterVolumeSlider").value, 3);
                    Assert.Equal(0.5f, Control<Slider>("musicVolumeSlider").value, 3);
                    Assert.False(Control<Toggle>("cloudsToggle").isOn);
                    Assert.False(CurrentSettings.ReadCloudsToggledAsBoolean());
                }
            }
            finally
            {
                Directory.Delete(dataFolder, true);
            }
        }

        [Fact]
        public void TheGamepadPicksALanguageInTheSettingsAndStepsDownTheRowsToApply()
        {
            using (Start game = new Start())
            {
                Assert.Contains("selected: languagesDropdown", game.Type(Enumerable.Repeat("pad dpad 0 -1 0.1", 6).Append("pad buttonSouth").Append("show").ToArray()));
                // the list opens on the chosen language, the d-pad steps to the next, the south button picks it and closes the list
                Assert.Contains("selected: Item 1: Deutsch", game.Type("pad buttonSouth", "pad dpad 0 -1 0.1", "show"));
                Assert.Contains("selected: uiScaleSlider", game.Type("pad buttonSouth", "pad dpad 0 -1 0.1", "show"));
                Assert.Contains("selected: Apply", game.Type(Enumerable.Repeat("pad dpad 0 -1 0.1", 26).Append("show").ToArray()));
                Assert.Contains("text: label = Spiel beenden", game.Type("pad buttonSouth"));
                Assert.Equal(LocaLanguage.german, CurrentSettings.ReadCurrentLanguage());
            }
        }

        [Fact]
        public void CancelledSettingsAreDropped()
        {
            using (Start game = new Start())
            {
                game.Type("click Settings", "click sfxVolumeSlider", "key RightArrow", "key RightArrow");
                Assert.Equal(0.7f, Control<Slider>("sfxVolumeSlider").value, 3);
                game.Type("click Cancel");
                Assert.Equal(0.5f, Control<Slider>("sfxVolumeSlider").value, 3);
                Assert.Equal(0.5f, CurrentSettings.ReadCurrentVolume(CurrentSettings.playerPrefString_sfxVolume), 3);
            }
        }
    }
}
