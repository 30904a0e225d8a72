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
            Set(panel, "nextTurnButton", nextTurn);
            PersistentCall.Add(nextTurn, panel, nameof(IngameMultiplayerPanel.OnEndTurnButtonClicked));
            Set(gameMenu, "ingameMultiplayerPanel", panel);
            panelObject.SetActive(true);
        }
    }
}
