using System;
using System.IO;
using System.Linq;
using TerraScape.Gameplay;
using TerraScape.Map;
using TerraScape.PlayerProfile;
using TerraScape.Settings;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace TerraScape.Tests
{
    /// <summary>Key rebinding, the main menu's input, input prompts, the gamepad, the quality lists, the language and the Steam glue, from the start.</summary>
    public class InputAndLanguageTests
    {
        /// <summary>
        /// no seed here: these tests do not depend on which cells the map has
        /// </summary>
        private const string NewGame = "click Free Game|click Medium Square|click startButton|wait 2";

        /// <summary>Runs the steps on two starts of the program over one data folder.</summary>
        private static void Restarted(Action<Start> first, Action<Start> second)
        {
            // a fresh folder per call, so no test sees settings another left behind; format N
            // writes the Guid as 32 hex digits without hyphens
            string dataFolder = Path.Combine(Path.GetTempPath(), "terrascape-tests-" + Guid.NewGuid().ToString("N"));
            try
            {
                // the first start is disposed before the second opens the same folder, so the
                // second sees only what the first stored there
                using (Start game = new Start(dataFolder))
                {
                    first(game);
                }
                using (Start game = new Start(dataFolder))
                {
                    second(game);
                }
            }
            finally
            {
                // deleted with its contents even when a step throws
                Directory.Delete(dataFolder, true);
            }
        }

        private static T Control<T>(string name) where T : Component
        {
            // true includes inactive objects, so controls on closed panels are found; Single
            // throws unless exactly one has the name
            return UnityEngine.Object.FindObjectsOfType<T>(true).Single(c => c.name == name);
        }

        [Fact]
        public void AKeyReboundInThePauseMenuTakesEffectInTheGame()
        {
            using (Start game = new Start())
            {
                game.Type(NewGame.Split('|'));
                // Backquote is the default console key
                Assert.Contains("Console = Backquote", game.Type("key Escape", "click Settings"));
                // Apply keeps the new key; Cancel then closes the settings without undoing it
                Assert.Contains("Console = K", game.Type("click Rebind Console", "key K", "click Apply", "click Cancel", "key Escape"));
                // the old key no longer opens the console
                Assert.DoesNotContain("opened: ConsolePanel", game.Type("key Backquote"));
                Assert.Contains("opened: ConsolePanel", game.Type("key K"));
            }
        }

        [Fact]
        public void AKeyReboundInTheMainMenuHoldsThereAndInTheGameAfterARestart()
        {
            Restarted(game => game.Type("click Settings", "click Rebind Console", "key K", "click Apply"), game =>
            {
                // effectivePath gives the override, so the rebinding was read back from the data
                // folder
                Assert.Equal("<Keyboard>/k", InputSystem.actions.FindAction("Player/Console").bindings[0].effectivePath);
                Assert.Contains("Console = K", game.Type("click Settings"));
                game.Type("click Cancel");
                game.Type(NewGame.Split('|'));
                Assert.Contains("opened: ConsolePanel", game.Type("key K"));
            });
        }

        [Fact]
        public void AChosenGraphicsAndEntityQualityIsAppliedAndKept()
        {
            Restarted(game =>
            {
                game.Type("click Settings", "click qualityDropdown", "click Ultra", "click entitiesDropdown", "click High", "click Apply");
                // the asserts take Ultra as quality level 3, and the entity level as 3 too
                Assert.Equal(3, QualitySettings.GetQualityLevel());
            }, game =>
            {
                Assert.Equal(3, CurrentSettings.ReadCurrentGraphicQuality());
                Assert.Equal(3, CurrentSettings.ReadCurrentEntityQualityLevel());
                game.Type("click Settings");
                // the dropdown reopens on the stored choice
                Assert.Equal(3, Control<TMPro.TMP_Dropdown>("qualityDropdown").value);
            });
        }
    
        [Fact]
        public void TheSteamLanguageIsTheDefaultAndAChosenLanguageSetsTheFonts()
        {
            // set before Start reads it; environment variables belong to the whole process, so the
            // finally clears it for the tests that follow
            Environment.SetEnvironmentVariable("TERRASCAPE_STEAM_LANGUAGE", "german");
            try
            {
                using (Start game = new Start())
                {
                    Assert.Equal(LocaLanguage.german, CurrentSettings.currentLanguage);
                    Assert.Equal("Spiel beenden", Control<UnityEngine.UI.Button>("Quit").GetComponentInChildren<UnityEngine.UI.Text>().text);
                    string japanese = game.Type("click Settings", "click languagesDropdown", "click 日本語", "click Apply", "show");
                    // Japanese adds a Noto Sans JP fallback to the font
                    Assert.Contains("font: TerraScape SDF + NotoSansJP SDF", japanese);
                    Assert.Contains("label = ゲーム終了", japanese);
                    // the map description follows the chosen language too
                    Assert.Contains("mapDescription = 平らな地形の小さな角丸四角マップ。", game.Type("click Cancel", "click Free Game", "show"));
                    game.Type("click Medium Square", "click saveSandboxModeToggle", "click startButton", "wait 2", "key Escape");
                    Assert.Contains("newSaveNameText = ゲームをセーブ 20", game.Type("click Save"));
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("TERRASCAPE_STEAM_LANGUAGE", null);
            }
        }

        [Fact]
        public void TheUiScaleScalesTheCanvasAndANameFieldOpensSteamsKeyboardOnTheSteamDeck()
        {
            // cleared again in the finally, as it holds for the whole process
            Environment.SetEnvironmentVariable("SteamDeck", "1");
            try
            {
                using (Start game = new Start())
                {
                    float before = Control<UnityEngine.UI.CanvasScaler>("Canvas").scaleFactor;
                    // one LeftArrow moves the slider down a step, so the scale must change
                    game.Type("click Settings", "click uiScaleSlider", "key LeftArrow", "click Apply");
                    // the canvas factor is the factor before times the stored UI scale, to 3
                    // decimal places
                    Assert.Equal(before * CurrentSettings.ReadCurrentUiScaleValue(), Control<UnityEngine.UI.CanvasScaler>("Canvas").scaleFactor, 3);
                    Assert.NotEqual(before, Control<UnityEngine.UI.CanvasScaler>("Canvas").scaleFactor);
                    game.Type("click Free Game", "click Medium Square", "click saveSandboxModeToggle", "click startButton", "wait 2", "key Escape", "click Save", "click newSaveNameInput");
                    // focusing the name field blocks device changes; entering the text lifts the
                    // block
                    Assert.True(Gameplay.PlayerInput.BlockDeviceChange);
                    game.Type("type Deck Garden");
                    Assert.False(Gameplay.PlayerInput.BlockDeviceChange);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("SteamDeck", null);
            }
        }
    
        [Fact]
        public void ThePromptsShowTheKeysOfTheOpenPanelForTheDeviceInUse()
        {
            using (Start game = new Start())
            {
                game.Type(NewGame.Split('|'));
                // with no panel open no rotate prompt is shown
                Assert.DoesNotContain("RotatePrompt", game.Type("show"));
                Assert.Contains("prompt: BackPrompt = keyboard_escape", game.Type("key Escape", "show"));
                // one dpad press switches the prompts to the gamepad's glyphs
                string gamepad = game.Type("pad dpad 0 -1 0.1", "show");
                Assert.Contains("prompt: BackPrompt = xinputcontrollerwindows_buttonEast", gamepad);
                Assert.Contains("prompt: RotatePrompt = xinputcontrollerwindows_buttonWest", gamepad);
                // closing the pause menu takes its back prompt away
                Assert.DoesNotContain("prompt: BackPrompt", game.Type("key Escape", "show"));
            }
        }

        [Fact]
        public void TheGamepadScrollsMovesTheCursorAndNavigatesThePauseMenu()
        {
            using (Start game = new Start())
            {
                game.Type("click Settings", "click KeybindScroll", "pad leftStick 0 -1 0.1");
                // the stick scrolls the focused list away from its top, where
                // verticalNormalizedPosition is 1
                Assert.True(Control<UnityEngine.UI.ScrollRect>("KeybindScroll").verticalNormalizedPosition < 1f);
                float x = Gameplay.PlayerInput.CurrentMouse.position.ReadValue().x;
                game.Type("pad leftStick 1 0 0.2");
                // outside a list the left stick moves the cursor, here by more than 100 pixels
                Assert.True(Gameplay.PlayerInput.CurrentMouse.position.ReadValue().x > x + 100f);
                game.Type("click Cancel");
                game.Type(NewGame.Split('|'));
                // Continue is selected first, so one press down reaches Retry
                Assert.Contains("selected: Retry", game.Type("key Escape", "pad dpad 0 -1 0.1", "show"));
            }
        }

        [Fact]
        public void ThePauseMenusDpadStepsThroughEachButtonToQuitWhoseYesEndsTheProgram()
        {
            using (Start game = new Start())
            {
                game.Type(NewGame.Split('|'));
                Assert.Contains("selected: Continue", game.Type("pad startButton", "show"));
                // the pause menu's buttons below Continue, top to bottom
                foreach (string button in new[] { "Retry", "Save", "Load", "Settings", "Save & Quit", "Main Menu", "Quit" })
                {
                    Assert.Contains("selected: " + button, game.Type("wait 0.25", "pad dpad 0 -1 0.1", "show"));
                }
                // Quit asks for confirmation; right moves to its positive button
                Assert.Contains("selected: positiveButton", game.Type("pad buttonSouth", "pad dpad 1 0 0.1", "show"));
                // the request is read from the runner before and after the positive button is
                // pressed
                Assert.False(game.Runner.QuitRequested);
                game.Type("pad buttonSouth");
                Assert.True(game.Runner.QuitRequested);
            }
        }

        [Fact]
        public void TheGamepadsSouthButtonPressesTheSelectionAndItsEastButtonClosesThePanel()
        {
            using (Start game = new Start())
            {
                MetaPlayerData profile = MetaProgression.GetPlayerProfileData();
                // experience moves the current level away from the start of the rewards list,
                // which the scroll check below needs
                profile.AddThemeExperience(300, ThemeType.Default);
                profile.SetThemeLastShownExperience(profile.GetThemeExperience(ThemeType.Default), ThemeType.Default);
                Assert.Contains("selected: PlayerProfileMenuItem", game.Type("pad dpad 0 1 0.1", "show"));
                // the profile opens on its rewards, scrolled to the current level, whose reward is selected
                Assert.Contains("selected: BannerFrontElements", game.Type("pad buttonSouth", "show"));
                // the selected reward belongs to the entry of the profile's overall level
                Assert.Equal("Profile Level #" + profile.OverallLevel, UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.GetComponentInParent<UiPlayerProfileLevel>().name);
                Assert.True(Control<UnityEngine.UI.ScrollRect>("PlayerLevels").horizontalNormalizedPosition > 0f);
                // left of the rewards the profile's Titles button, no control of a closed panel
                Assert.Contains("selected: Titles", game.Type("pad dpad -1 0 0.1", "wait 0.25", "pad dpad -1 0 0.1", "show"));
                Assert.Contains("closed: PlayerProfilePanel", game.Type("pad buttonEast"));
                Assert.Contains("selected: Free Game", game.Type("pad dpad 0 -1 0.1", "pad dpad 0 -1 0.1", "show"));
                // the Free Game panel opens on its start button, left of it the presets' first row: the second preset picked, right and down the start button starts it
                Assert.Contains("text: mapLoca = Medium Square", game.Type("pad buttonSouth", "pad dpad -1 0 0.1", "pad dpad -1 0 0.1", "pad buttonSouth"));
                Assert.Contains("selected: startButton", game.Type("pad dpad 1 0 0.1", "pad dpad 1 0 0.1", "pad dpad 0 -1 0.1", "show"));
                Assert.Contains("text: textField = Highscore: Medium Square", game.Type("pad buttonSouth", "wait 2"));
                // two presses down from Continue pass Retry and reach Save
                Assert.Contains("selected: Save", game.Type("pad startButton", "pad dpad 0 -1 0.1", "wait 0.25", "pad dpad 0 -1 0.1", "show"));
                Assert.Contains("selected: Settings", game.Type("wait 0.25", "pad dpad 0 -1 0.1", "wait 0.25", "pad dpad 0 -1 0.1", "show"));
                Assert.Contains("opened: SettingsPanel", game.Type("pad buttonSouth"));
                string back = game.Type("pad buttonEast", "show");
                Assert.Contains("closed: SettingsPanel", back);
                // closing the settings returns the selection to their button
                Assert.Contains("selected: Settings", back);
                Assert.Contains("closed: EscMenuPanel", game.Type("pad buttonEast"));
            }
        }

        [Fact]
        public void AGamepadChoosesACardMovesItsPreviewWithTheStickAndPlacesIt()
        {
            using (Start game = new Start())
            {
                game.Type("click Free Game", "click Medium Square", "click customSeedInput", "type 4242", "click startButton", "wait 2");
                // the gamepad's first press selects the hand's first card and chooses it
                Assert.Contains("opened: BuildingPreviewPanel", game.Type("pad buttonSouth"));
                // the stick steps the view, and the preview in its middle, to the next cell
                Transform view = HexMapCamera._hexMapCamera.transform;
                Vector3 start = view.position;
                game.Type("pad leftStick 1 0 0.3");
                // the cell under the view's centre after the move
                HexCell cell = Gameplay.Game.currentGame.hexGrid.GetCell(view.position);
                Assert.NotEqual(start, view.position);
                // the view settles on that cell's centre, to 2 decimal places
                Assert.Equal(cell.Position.x, view.position.x, 2);
                string placed = game.Type("pad buttonSouth");
                // five Tree cards, one placed, leaves four
                Assert.Contains("cardCount = 4", placed);
                Assert.Matches("currentPoints = [1-9]", placed);
                Assert.NotNull(cell.builtObject);
            }
        }

        [Fact]
        public void TheMousePlacesCardsInAGameStartedWithTheGamepad()
        {
            using (Start game = new Start())
            {
                // Medium Square, seed 4242, started with the gamepad: the presets left of the start button, the seed field above it
                game.Type("pad dpad 0 -1 0.1", "pad buttonSouth", "pad dpad -1 0 0.1", "pad dpad -1 0 0.1", "pad buttonSouth", "pad dpad 1 0 0.1", "pad dpad 1 0 0.1", "pad dpad 0 1 0.1", "pad buttonSouth", "type 4242", "pad dpad 0 -1 0.1", "pad dpad 0 -1 0.1", "pad buttonSouth", "wait 2");
                // two trees on seed 4242's map: five cards less two leaves three, and the 13
                // points follow from these cells on that map
                string placed = game.Type("click Tree", "cell 5 6", "cell 9 7");
                Assert.Contains("cardCount = 3", placed);
                Assert.Contains("currentPoints = 13", placed);
            }
        }

        [Fact]
        public void TheGamepadsRadialMenuOpensOnTheCellInTheMiddleOfTheView()
        {
            using (Start game = new Start())
            {
                game.Type(NewGame.Split('|'));
                // cards the console adds, out of their buildings' value order (Tree bronze, Hunter gold, House bronze)
                Assert.Contains("hand: Tree, Hunter, House", game.Type("action Console", "type buildings add Hunter", "key Enter", "action Console", "type buildings add House", "key Enter", "show"));
                Assert.Contains("opened: RadialPanel", game.Type("pad selectButton"));
                // the menu is bound to a cell as soon as it opens
                Assert.NotNull(TerraScape.UI.RadialPanel.Instance.HexCell);
                // the right stick points at a button around it, the south button presses it
                Assert.Contains("selected: RadialBuildingSpots", game.Type("pad rightStick 0 1 0.1", "show"));
                // the pressed button turns on the building spots overlay
                Assert.Contains("overlay: BuildingSpots", game.Type("pad buttonSouth", "show"));
                // the last game function sorts the cards by their buildings' values, bronze first
                Assert.Contains("hand: Tree, House, Hunter", game.Type("pad rightStick 0.34 -0.94 0.1", "pad buttonSouth", "show"));
                Assert.Contains("closed: RadialPanel", game.Type("pad buttonEast"));
                Assert.Contains("opened: RadialPanel", game.Type("pad leftStickButton"));
                // the left stick button opens the menu on markers instead
                Assert.Equal(TerraScape.UI.RadialMenuContentType.Marker, TerraScape.UI.RadialPanel.Instance.contentType);
            }
        }
    }
}
