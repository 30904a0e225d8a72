using TerraScape.UI;
using UnityEngine;
using UnityEngine.UI;
using static TerraScape.Host.Scenes;

namespace TerraScape.Host
{
    /// <summary>The game scene's multiplayer panel: each player's points (a prefab entry each) and the button that ends the turn.</summary>
    public static partial class GameScene
    {
        private static void CreateIngameMultiplayerPanel(Transform parent, GameMenu gameMenu)
        {
            GameObject panelObject = new GameObject("IngameMultiplayerPanel", typeof(RectTransform));
            panelObject.transform.SetParent(parent, false);
            panelObject.SetActive(false);
            IngameMultiplayerPanel panel = panelObject.AddComponent<IngameMultiplayerPanel>();
            RectTransform content = Ui<RectTransform>(panelObject.transform, "content");
            Set(panel, "content", content);
            PlayersPointsPanel points = Ui<PlayersPointsPanel>(content, "PlayersPointsPanel");
            Set(points, "pointsPrefab", UiPrefab<PlayerPoints>("PlayerPoints").gameObject);
            Set(panel, "playersPointsPanel", points);
            Button nextTurn = Ui<Button>(content, "End Turn");
            nextTurn.gameObject.SetActive(false); // turned on by a multiplayer game's turns
            Set(panel, "nextTurnButton", nextTurn);
            PersistentCall.Add(nextTurn, panel, nameof(IngameMultiplayerPanel.OnEndTurnButtonClicked));
            foreach (string overlay in new[] { "waitingForOtherPlayersPanel", "otherPlayersTurnOverlay", "ownTurnOverlay", "lastTurnOverlay" })
            {
                Set(panel, overlay, Ui<Panel>(content, char.ToUpperInvariant(overlay[0]) + overlay.Substring(1)));
            }
            CreateWaitingForReconnectPanel(content, panel);
            Set(gameMenu, "ingameMultiplayerPanel", panel);
            panelObject.SetActive(true);
            // the effect shown where another player builds, a prefab the configuration data can't hold
            Configs.Buildings buildings = Configurations().buildings;
            buildings.OtherPlayerBuildVfx = buildings.OtherPlayerBuildVfx ?? EngineLoop.CreatePrefab("OtherPlayerBuildVfx");
        }

        /// <summary>A multiplayer game-over panel's button, in its content, that takes the program back to the main menu.</summary>
        private static Button GameOverMainMenuButton(Panel gameOver)
        {
            Button button = MenuButton(Get<RectTransform>(gameOver, "content"), "Main Menu", gameOver, nameof(MultiplayerCoopGameOverPanel.MainMenu));
            SceneGlue.Label(button.gameObject, "ui_back_to_mainmenu_heading");
            return button;
        }

        /// <summary>What shows while the game waits for a player who lost the connection: the countdown, the host's button that stops waiting, and who is reconnecting.</summary>
        private static void CreateWaitingForReconnectPanel(Transform parent, IngameMultiplayerPanel panel)
        {
            Panel waitingPanel = Ui<Panel>(parent, "WaitingForReconnectPanel");
            RectTransform content = Ui<RectTransform>(waitingPanel.transform, "content");
            Set(waitingPanel, "content", content);
            Set(panel, "waitingForReconnectPanel", waitingPanel);
            RectTransform waiting = Ui<RectTransform>(content, "WaitingForReconnectContent");
            Set(panel, "waitingForReconnectContent", waiting.gameObject);
            Set(panel, "waitingForReconnectCountdownText", Ui<TMPro.TextMeshProUGUI>(waiting, "waitingForReconnectCountdownText"));
            RectTransform hostContent = Ui<RectTransform>(content, "WaitingForReconnectHostContent");
            Set(panel, "waitingForReconnectHostContent", hostContent.gameObject);
            PersistentCall.Add(Ui<Button>(hostContent, "Stop Waiting"), panel, nameof(IngameMultiplayerPanel.OnWaitingForReconnectCancelClicked));
            RectTransform reconnecting = Ui<RectTransform>(content, "PlayerReconnectingContent");
            Set(panel, "playerReconnectingContent", reconnecting.gameObject);
            Set(panel, "playerReconnectingText", Ui<TerraScape.Loca.TMPLocalization>(reconnecting, "playerReconnectingText"));
            Set(panel, "playerReconnectingHostContent", Ui<RectTransform>(content, "PlayerReconnectingHostContent").gameObject);
        }
    }
}
