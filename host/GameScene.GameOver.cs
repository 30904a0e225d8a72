using TerraScape.Configs;
using TerraScape.HintSystem;
using TerraScape.Objectives;
using TerraScape.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static TerraScape.Host.Scenes;

namespace TerraScape.Host
{
    public static partial class GameScene
    {
        /// <summary>
        /// The end of a game: the menu's button that finishes the game, and on the map rating the player's rank and
        /// score on the map's leaderboard (kept on an active object, as it listens for the game's end).
        /// </summary>
        private static void CreateGameOver(GameMenu gameMenu)
        {
            Button madeUp = Get<Button>(gameMenu, "finishGameButton");
            if (madeUp != null)
            {
                Object.DestroyImmediate(madeUp.gameObject);
            }
            Set(gameMenu, "finishGameButton", MenuButton(gameMenu.transform, "Finish Game", gameMenu, nameof(GameMenu.SelectFinishGame)));

            MapRatingPanel mapRating = Get<MapRatingPanel>(gameMenu, "mapRatingPanel");
            GameObject displayerObject = new GameObject("LeaderboardDisplayer", typeof(RectTransform));
            displayerObject.transform.SetParent(mapRating.transform, false);
            displayerObject.SetActive(false);
            LeaderboardDisplayer displayer = displayerObject.AddComponent<LeaderboardDisplayer>();
            RectTransform container = Ui<RectTransform>(Get<RectTransform>(mapRating, "content"), "LeaderboardRank");
            Set(displayer, "container", container.gameObject);
            Set(displayer, "rankTextField", Ui<TextMeshProUGUI>(container, "leaderboardRank"));
            Set(displayer, "scoreTextField", Ui<TextMeshProUGUI>(container, "leaderboardScore"));
            Set(displayer, "autoInitialize", true);
            Set(displayer, "updateLeaderboardOnAwake", false);
            displayerObject.SetActive(true);

            CreateHints(gameMenu.transform.parent);
        }

        /// <summary>
        /// The tutorial hints: their manager with the overlay of the places a hint points at, the tooltip panel that
        /// shows a hint, and the hint prefabs of the configuration: placing buildings shows in a free game (a challenge has its own hand's hint) while a building card is in
        /// the hand and ends when a building stands on the map, with the text of the glossary's hint. The main menu has
        /// them too (its settings read and reset the hints), its tooltip panel with no game menu to hide.
        /// </summary>
        internal static void CreateHints(Transform canvas, bool inGame = true)
        {
            GameObject tooltipObject = new GameObject("HintTooltipPanelHelper", typeof(RectTransform));
            tooltipObject.transform.SetParent(canvas, false);
            tooltipObject.SetActive(false);
            HintTooltipPanelHelper tooltip = tooltipObject.AddComponent<HintTooltipPanelHelper>();
            HintTooltipPanel tooltipPanel = inGame ? HiddenPanel<HintTooltipPanel>(tooltipObject.transform) : Unfilled(() => HiddenPanel<HintTooltipPanel>(tooltipObject.transform));
            if (!inGame)
            {
                Set(tooltipPanel, "dontShowToggleContainer", Ui<RectTransform>(tooltipPanel.transform, "dontShowToggleContainer").gameObject);
            }
            Set(tooltip, "tooltipPanel", tooltipPanel);
            if (inGame)
            {
                // the game's menu is the scene's; a hint without a button or toggle shown leaves the gamepad's selection where it is
                Set(tooltipPanel, "gameMenu", canvas.GetComponentInChildren<GameMenu>(true));
            }
            tooltipObject.SetActive(true);
            if (inGame)
            {
                Get<Toggle>(tooltipPanel, "dontShowToggle").transform.SetParent(Get<GameObject>(tooltipPanel, "dontShowToggleContainer").transform, false);
                PartsIntoContent(tooltipPanel, "titleLoca", "textLoca", "optionalImage");
            }

            GameObject overlay = EngineLoop.CreatePrefab("HintPositionHelper", typeof(RectTransform), typeof(HintPositionHelper), typeof(UIReferenceHelper));
            UIReferenceHelper center = overlay.GetComponent<UIReferenceHelper>();
            Set(center, "elementType", UIReferenceHelper.UiElementType.DefaultCenter);
            Set(center, "rectTransform", overlay.transform);
            Set(overlay.GetComponent<HintPositionHelper>(), "uiReferenceHelpers", new System.Collections.Generic.List<UIReferenceHelper> { center });

            Hints hints = Configurations().hints;
            CreateHintPrefabs(hints, tooltip);
            foreach (GameEventSetting setting in hints.GetAllSettings())
            {
                if (setting.Prefab == null && setting.ID == "hint_placing_buildings")
                {
                    GameObject prefab = EngineLoop.CreatePrefab(setting.GetName, typeof(TooltipHint), typeof(ScapeModeActiveHintCondition), typeof(AnyBuildingOnHandHintCondition), typeof(AnyBuildingPlacedHintCondition));
                    TooltipHint hint = prefab.GetComponent<TooltipHint>();
                    Set(hint, "id", setting.ID);
                    Set(hint, "titleLocaID", "glossary_hint_placing_buildings_title");
                    Set(hint, "textLocaID", "glossary_hint_placing_buildings_text");
                    Set(prefab.GetComponent<ScapeModeActiveHintCondition>(), "hintTrigger", HintTrigger.Appears);
                    Set(prefab.GetComponent<AnyBuildingOnHandHintCondition>(), "hintTrigger", HintTrigger.Appears);
                    Set(prefab.GetComponent<AnyBuildingPlacedHintCondition>(), "hintTrigger", HintTrigger.Disappears);
                    setting.Prefab = prefab;
                }
            }

            GameObject manager = new GameObject("GlobalHintManager");
            manager.SetActive(false);
            Set(manager.AddComponent<GlobalHintManager>(), "hintPositionHelperPrefab", overlay.GetComponent<HintPositionHelper>());
            manager.SetActive(true);
        }
    }
}
