using System.Linq;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Map;
using TerraScape.UI;
using UnityEngine;
using Xunit;

namespace TerraScape.Tests
{
    public class ConsoleAndCameraTests
    {
        /// <summary>
        /// The fixed seed 4242 gives the same map every run, so the cells the tests pick are found
        /// again each time.
        /// </summary>
        private static void StartGame(Start game)
        {
            game.Type("click Free Game", "click Medium Square", "click customSeedInput", "type 4242", "click startButton", "wait 2");
        }

        /// <summary>Opens the console (the backquote key's action), types the command into its focused input field and submits it with Enter.</summary>
        private static string Command(Start game, string command)
        {
            // A single Console action opens a console that closes after one submitted command.
            return game.Type("action Console", "type " + command, "key Enter");
        }

        [Fact]
        public void TheConsoleSetsThePointsTheGameShows()
        {
            using (Start game = new Start())
            {
                StartGame(game);
                string shown = Command(game, "points set 50");
                Assert.Equal(50, Game.currentGame.localPlayer.GetCurrentPoints());
                Assert.Contains("text: currentPoints = 50", shown);
                Assert.Contains("closed: ConsolePanel", shown);
                // Once the console has closed, its input field no longer holds the focus.
                Assert.DoesNotContain("selected: input", game.Type("show"));
            }
        }

        [Fact]
        public void TheFullConsoleShowsEachCommandsAnswerAndRejectsAnUnknownOption()
        {
            using (Start game = new Start())
            {
                StartGame(game);
                // A second Console action opens the full console, which stays open so each answer
                // remains in the output. 'points 50' has no option and is rejected, so the later
                // 'add 7' starts from 0.
                string shown = game.Type("action Console", "action Console", "type points 50", "key Enter", "type points add 7", "key Enter", "type map info", "key Enter");
                Assert.Contains("Command option not valid", shown);
                Assert.Contains("Add 7 point(s) -> Current points:7", shown);
                Assert.Contains("Total number of cells: " + Game.currentGame.hexGrid.cells.Length, shown);
                Assert.Equal(7, Game.currentGame.localPlayer.GetCurrentPoints());
                game.Type("type clear", "key Enter");
                // Passing true makes FindObjectsOfType include inactive objects as well.
                Assert.Equal("", Object.FindObjectsOfType<TMPro.TextMeshProUGUI>(true).First(t => t.name == "output").text);
            }
        }

        [Fact]
        public void TheCameraPansRotatesZoomsAndResets()
        {
            using (Start game = new Start())
            {
                StartGame(game);
                Transform rig = HexMapCamera._hexMapCamera.transform;
                Vector3 start = rig.position;
                float zoom = HexMapCamera._hexMapCamera.ZoomLevel;
                game.Type("hold CameraMove 1 0");
                Assert.True(rig.position.x > start.x);
                game.Type("hold CameraRotate 1");
                // The yaw starts at 0, as the reset below restores it to 0, so a non-zero yaw
                // proves the camera rotated.
                Assert.NotEqual(0f, rig.rotation.eulerAngles.y);
                game.Type("hold CameraZoom 0 1");
                Assert.True(HexMapCamera._hexMapCamera.ZoomLevel > zoom);
                Vector3 moved = rig.position;
                game.Type("action ResetCamera", "wait 2");
                Assert.Equal(0f, rig.rotation.eulerAngles.y, 3);
                Assert.Equal(zoom, HexMapCamera._hexMapCamera.ZoomLevel, 3);
                // The reset restores rotation and zoom but leaves the position where it was.
                Assert.Equal(moved, rig.position);
            }
        }

        [Fact]
        public void TheConsoleStopsTheCamera()
        {
            using (Start game = new Start())
            {
                StartGame(game);
                Transform rig = HexMapCamera._hexMapCamera.transform;
                Vector3 start = rig.position;
                game.Type("action Console");
                game.Type("hold CameraMove 1 0");
                // While the console is open, the camera movement input has no effect.
                Assert.Equal(start, rig.position);
            }
        }

        [Fact]
        public void TheGlossaryBrowsesItsMergedBuildingsDecksAndHintsAfterABuildingIsPlaced()
        {
            using (Start game = new Start())
            {
                StartGame(game);
                HexCell tree = Game.currentGame.hexGrid.cells.First(c => !c.IsGhostCell && !c.IsUnderwater && c.CurrentFeatureType == HexCellFeature.None && c.BuildingType == BuildingType.None);
                game.Type("click Tree", "cell " + (tree.Coordinates.X + tree.Coordinates.Z / 2) + " " + tree.Coordinates.Z);
                Assert.Equal(BuildingType.Tree, tree.BuildingType);
                System.Collections.Generic.List<string> exceptions = new System.Collections.Generic.List<string>();
                // Only exception messages are collected; other log types add an empty array.
                Application.LogCallback log = (message, stack, type) => exceptions.AddRange(type == UnityEngine.LogType.Exception ? new[] { message } : new string[0]);
                Application.logMessageReceived += log;
                string shown = game.Type("action GlossarySelection -1 0");
                string decks = game.Type("click Decks");
                // The handler is removed so it covers only the two glossary steps above.
                Application.logMessageReceived -= log;
                Assert.Empty(exceptions);
                Assert.Contains("opened: GlossaryMergedBuildingsPanel", shown);
                Assert.Contains("text: buildingNameLoca = Locked Merged Building", shown);
                Assert.Contains("closed: GlossaryMergedBuildingsPanel", decks);
                Assert.Contains("text: deckNameLoca = Forest", decks);
                Assert.Contains("text: buildingLoca = Tree", decks);
                // a button for each deck
                Assert.Contains("text: deckNameLoca = Locked Deck", game.Type("click DeckButton_Medieval"));
                Assert.Contains("text: deckNameLoca = Forest", game.Type("click DeckButton_Forest"));
                Assert.Contains("text: hintTitleLoca = Placing Buildings", game.Type("click Hints"));
                Assert.Contains("text: hintTitleLoca = Keep Upgrade", game.Type("click Keep Upgrade"));
                Assert.Contains("closed: GlossaryPanel", game.Type("action GlossarySelection 1 0"));
                Assert.DoesNotContain("glossaryHeading", game.Type("show"));
                // the gamepad's Back closes the glossary that its d-pad opened, and opens no pause menu
                Assert.Contains("opened: GlossaryPanel", game.Type("pad dpad -1 0 0.1"));
                string back = game.Type("pad buttonEast");
                Assert.Contains("closed: GlossaryPanel", back);
                Assert.DoesNotContain("EscMenuPanel", back);
            }
        }

        [Fact]
        public void TheDeckTreeShowsTheDecksAndTheirUnlockStates()
        {
            using (Start game = new Start())
            {
                StartGame(game);
                string shown = game.Type("click DeckTreeButton");
                Assert.Contains("opened: DeckTreePanel", shown);
                Assert.Contains("text: locaText = Village", shown);
                Assert.Contains("text: Forest = Unlocked", shown);
                Assert.Contains("text: Medieval = Unlockable", shown);
                // Medieval is unlockable, but its button stays disabled until a Keep stands; the
                // keep test below checks it becomes usable.
                Assert.False(DeckButton("Medieval").interactable);
            }
        }

        [Fact]
        public void AKeepGrantedByTheConsoleTakesTheCamerasFocusAndLetsTheTreeUnlockADeck()
        {
            using (Start game = new Start())
            {
                StartGame(game);
                // The cell is chosen so that all six neighbours exist, are not ghost cells and are
                // above water.
                HexCell keep = Game.currentGame.hexGrid.cells.First(c => !c.IsGhostCell && !c.IsUnderwater && c.CurrentFeatureType == HexCellFeature.None && c.BuildingType == BuildingType.None
                    && System.Enum.GetValues(typeof(HexDirection)).Cast<HexDirection>().All(d => c.GetNeighbor(d) != null && !c.GetNeighbor(d).IsGhostCell && !c.GetNeighbor(d).IsUnderwater));
                // The console puts a Keep card into the hand.
                Assert.Contains("text: cardName = Keep", Command(game, "buildings add Keep"));
                game.Type("click Keep", "cell " + (keep.Coordinates.X + keep.Coordinates.Z / 2) + " " + keep.Coordinates.Z, "wait 2");
                Assert.Equal(BuildingType.Keep, keep.BuildingType);
                Transform rig = HexMapCamera._hexMapCamera.transform;
                // Moving the camera more than 20 units away first gives the focus button something
                // to prove.
                game.Type("hold CameraMove 1 1");
                Assert.True(Vector2.Distance(new Vector2(rig.position.x, rig.position.z), new Vector2(keep.Position.x, keep.Position.z)) > 20f);
                game.Type("click FocusKeep", "wait");
                // The distance is measured in the XZ plane only, so the camera height does not
                // matter.
                Assert.True(Vector2.Distance(new Vector2(rig.position.x, rig.position.z), new Vector2(keep.Position.x, keep.Position.z)) < 1f);
                Assert.Contains("opened: DeckTreePanel", game.Type("click KeepButton"));
                Assert.True(DeckButton("Medieval").interactable);
            }
        }

        private static UnityEngine.UI.Button DeckButton(string deck)
        {
            // Single throws unless exactly one button has this name.
            return Object.FindObjectsOfType<DeckTreeButton>().Single(b => b.name == "DeckTreeButton_" + deck).GetComponent<UnityEngine.UI.Button>();
        }
    }
}
