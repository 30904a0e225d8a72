using System;
using System.Linq;
using TerraScape.Configs;
using Mirror;
using TerraScape.Gameplay;
using TerraScape.Map;
using TerraScape.UI;
using TerraScape.Utilities;
using UnityEngine;
using UnityEngine.UI;
using static TerraScape.Host.Scenes;
using NetworkManager = TerraScape.Networking.NetworkManager;

namespace TerraScape.Host
{
    /// <summary>The main menu scene: the menu, its new-game panels, the map preview's grid.</summary>
    public static partial class MainMenuScene
    {
        /// <summary>A new-game panel with one deck icon for each deck that a map can unlock, its three ranking medals and the player's leaderboard rank.</summary>
        private static NewGamePanel NewGamePanel(GameObject canvas, string name)
        {
            GameObject panelObject = new GameObject(name, typeof(RectTransform));
            panelObject.transform.SetParent(canvas.transform);
            panelObject.SetActive(false);
            NewGamePanel panel = panelObject.AddComponent<NewGamePanel>();
            RectTransform content = Child<UnityEngine.UI.Image>(panelObject, "content").rectTransform;
            Set(panel, "content", content);
            MapPresetPanel presets = PresetRows(content.gameObject, "MapPresetPanel");
            Set(panel, "presetPanel", presets);
            Set(panel, "leaderboardRank", Child<TerraScape.Leaderboards.UiLeaderboardEntry>(content.gameObject, "LeaderboardRank"));
            int unlockableDecks = Configurations().decks.GetAllDecks().Count(d => d.DeckType != DeckType.Forest && d.DeckType != DeckType.SmallDecks);
            Set(panel, "unlockableDeckIcons", Enumerable.Range(0, unlockableDecks).Select(i => Child<UnlockableDeckIcon>(panelObject, "DeckIcon" + i)).ToArray());
            Set(panel, "mapRankingTransforms", Enumerable.Range(1, 3).Select(i => Child<UnityEngine.UI.Image>(panelObject, "Ranking" + i).transform).ToArray());
            panelObject.SetActive(true);
            PartsIntoContent(panel);
            GameScene.BackButton(panel, Child<Button>(content.gameObject, "Cancel"));
            // the seed, the sandbox toggle, the start and cancel buttons and the leaderboard rank one under the other at the right of the presets
            Column(content, 200f, "customSeedInput", "saveSandboxModeToggle", "startButton", "Cancel", "LeaderboardRank");
            FirstSelected(panel, Get<Button>(panel, "startButton").gameObject);
            return panel;
        }

        /// <summary>The named parts of a content one under the other, at the given distance right of its centre.</summary>
        private static void Column(Transform content, float x, params string[] parts)
        {
            for (int i = 0; i < parts.Length; i++)
            {
                content.Find(parts[i]).localPosition = new Vector3(x, 100f - 50f * i, 0f);
            }
        }

        /// <summary>A panel's map presets at its left, side by side in rows, the rows one under the other, as the scene's layout groups place them.</summary>
        private static MapPresetPanel PresetRows(GameObject content, string name)
        {
            MapPresetPanel presets = Child<MapPresetPanel>(content, name);
            Set(presets, "toggleGroup", Child<VerticalLayoutGroup>(presets.gameObject, "toggleGroup").gameObject.AddComponent<ToggleGroup>());
            Set(presets, "rowDummy", Child<HorizontalLayoutGroup>(presets.gameObject, "rowDummy").transform);
            presets.transform.localPosition = new Vector3(-400f, 150f, 0f);
            return presets;
        }

        public static void Build()
        {
            BuildCommon();
            new GameObject("Hex Grid").AddComponent<HexGrid>();
            GameObject canvas = CreateCanvas();
            NewGamePanel freeGamePanel = NewGamePanel(canvas, "FreeGamePanel");
            NewGamePanel scenariosPanel = NewGamePanel(canvas, "ScenariosPanel");
            GameObject menu = new GameObject("MainMenu", typeof(RectTransform));
            menu.transform.SetParent(canvas.transform);
            menu.SetActive(false);
            MainMenu mainMenu = menu.AddComponent<MainMenu>();
            Set(mainMenu, "freeGamePanel", freeGamePanel);
            Set(mainMenu, "scenariosPanel", scenariosPanel);
            BuildChallenges(canvas, mainMenu, menu);
            BuildMultiplayer(canvas, mainMenu, menu, CreateSaveLoadManager(canvas));
            BuildNewsAndLeaderboards(canvas, menu);
            // the credits, opened and closed by their key: their names are no part of the code, so their content is empty
            GameObject credits = new GameObject("CreditsPanel", typeof(RectTransform));
            credits.transform.SetParent(canvas.transform);
            credits.SetActive(false);
            Set(credits.AddComponent<CreditsPanel>(), "content", Child<Image>(credits, "content").rectTransform);
            credits.SetActive(true);
            menu.SetActive(true);
            Button freeGame = Child<Button>(menu, "Free Game");
            freeGame.onClick.AddListener(() => freeGamePanel.SetContentActiveAndSelectFirstEntry(true));
            Button quit = Child<Button>(menu, "Quit");
            quit.onClick.AddListener(mainMenu.SelectQuit);
            SceneGlue.Label(quit.gameObject, "ui_quit_game_heading");
            Get<Button>(freeGamePanel, "startButton").onClick.AddListener(freeGamePanel.SelectStart);
            Get<Button>(freeGamePanel, "cancelButton").onClick.AddListener(freeGamePanel.SelectCancel);
            CreateProfile(canvas, menu);
            BuildInput(menu);
            CreateQuests(canvas, menu);
            CreateGameManager();
            CreateSaveAndSettings(canvas, menu, mainMenu);
            CreateDebugOptions(canvas, menu);
            GameScene.CreateHints(canvas.transform, false);
            BuildMenuSelection(menu);
            SceneGlue.Localizer(canvas);
            GameManager.onInitializationComplete += InitializeMainMenu;
            // the menu's panels are closed until a button opens them; what they hold is open with them
            foreach (Panel panel in canvas.GetComponentsInChildren<Panel>(true))
            {
                if (!(panel is OverlayPanel) && panel.transform.parent == canvas.transform && panel.gameObject != menu)
                {
                    Set(panel, "deactivateContentAtStart", true);
                }
            }

            void InitializeMainMenu(GameManager manager)
            {
                GameManager.onInitializationComplete -= InitializeMainMenu;
                mainMenu.Initialize();
            }
        }

    }
}
