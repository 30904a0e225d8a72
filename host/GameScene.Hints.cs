using System;
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.HintSystem;
using TerraScape.UI;
using UnityEngine;
using UnityEngine.UI;
using static TerraScape.Host.Scenes;

namespace TerraScape.Host
{
    /// <summary>The game scene's hints beyond placing buildings, and the glossary's button.</summary>
    public static partial class GameScene
    {
        /// <summary>A hint condition of a prefab: its type, whether it makes the hint appear or end, and its serialized fields (name, value).</summary>
        private sealed class HintConditionData
        {
            public Type type;
            public HintTrigger trigger;
            public object[] fields;
        }

        private static HintConditionData Appears(Type type, params object[] fields) => new HintConditionData { type = type, trigger = HintTrigger.Appears, fields = fields };

        private static HintConditionData Ends(Type type, params object[] fields) => new HintConditionData { type = type, trigger = HintTrigger.Disappears, fields = fields };

        /// <summary>
        /// Each hint of the configuration: its title and text, and the conditions that show it (all of them, each once) and end it
        /// (any of them while it shows; the tooltip's Continue button where it is TooltipContinueHintCondition). A hint whose conditions do not say
        /// where it is made is made in a game only (AnyGameModeStartHintCondition), as the main menu has hints too.
        /// </summary>
        private static Dictionary<string, (string title, string text, HintConditionData[] conditions)> HintPrefabs => new Dictionary<string, (string, string, HintConditionData[])>
        {
            ["hint_draw_deck"] = ("hint_draw_deck_title", "hint_draw_deck_text", new[] { Appears(typeof(ScapeModeActiveHintCondition)), Appears(typeof(DrawCountIncreasesHintCondition)), Ends(typeof(DeckSelectionOpenedHintCondition)) }),
            ["hint_choose_deck"] = ("hint_choose_deck_title", "hint_choose_deck_text", new[] { Appears(typeof(DeckSelectionOpenedHintCondition)), Ends(typeof(DeckSelectionCloseHintCondition)), Ends(typeof(DrawNewDeckHintCondition)) }),
            ["hint_deck_progress"] = ("hint_deck_progress_title", "hint_deck_progress_text", new[] { Appears(typeof(SpecificHintCompletedHintCondition), "hintID", "hint_choose_deck"), Appears(typeof(AnyDeckProgressHintCondition)), Appears(typeof(AnyDeckProgressIconHintCondition)), Appears(typeof(DeckProgressIconHintCondition), "deckType", DeckType.Forest), Ends(typeof(TooltipContinueHintCondition)) }),
            ["hint_keep"] = ("hint_keep_title", "hint_keep_text", new[] { Appears(typeof(BuildingOnHandHintCondition), "buildingType", BuildingType.Keep), Ends(typeof(BuildingPlacedHintCondition), "buildingType", BuildingType.Keep) }),
            ["hint_keep_upgrade"] = ("glossary_hint_keep_upgrade_title", "glossary_hint_keep_upgrade_text", new[] { Appears(typeof(KeepUpgradeAvailableHintCondition)), Ends(typeof(DeckChoiceOpenedHintCondition)), Ends(typeof(KeepHasBeenUpgradedHintCondition), "keepLevel", 1) }),
            ["hint_deck_tree"] = ("hint_deck_tree_title", "hint_deck_tree_text", new[] { Appears(typeof(DeckChoiceOpenedHintCondition)), Ends(typeof(DeckChoiceClosedHintCondition)), Ends(typeof(KeepHasBeenUpgradedHintCondition), "keepLevel", 1) }),
            ["hint_special_cards"] = ("glossary_hint_special_cards_title", "glossary_hint_special_cards_text", new[] { Appears(typeof(KeepHasBeenUpgradedHintCondition), "keepLevel", 1), Appears(typeof(DeckSelectionOpenedHintCondition), "requiredCompletedCondition", typeof(KeepHasBeenUpgradedHintCondition)), Ends(typeof(DeckSelectionCloseHintCondition)) }),
            ["hint_merged_buildings"] = ("glossary_hint_merged_buildings_title", "glossary_hint_merged_buildings_text", new[] { Appears(typeof(MergedBuildingHintCondition)) }),
            ["hint_history_log"] = ("hint_history_log_title", "hint_history_log_text", new[] { Appears(typeof(AnyGameModeStartHintCondition)), Appears(typeof(OnAddNewLogEntryHintCondition)), Appears(typeof(NotificationHasDisappeared), "notificationType", NotificationHasDisappeared.NotificationType.DeckBuilding), Ends(typeof(HistoryLogOpenHintCondition)) }),
            ["hint_history_log_filters"] = ("hint_history_log_filters_title", "hint_history_log_filters_text", new[] { Appears(typeof(HistoryLogOpenHintCondition)), Ends(typeof(HistoryLogClosedHintCondition)) }),
            ["hint_glossary"] = ("hint_glossary_title", "hint_glossary_text", new[] { Appears(typeof(GlossaryPanelOpenedCondition)), Appears(typeof(AtleastOneHintCompletedHintCondition), "hintIds", new List<string> { "hint_placing_buildings", "hint_challenge_hand" }), Ends(typeof(TooltipContinueHintCondition)) }),
            ["hint_recycle"] = ("hint_recycle_title", "hint_recycle_text", new[] { Appears(typeof(SpecificHintCompletedHintCondition), "hintID", "hint_choose_deck"), Appears(typeof(PlayerLevelLowerThanCondition), "lowerThanLevel", 10), Appears(typeof(PlayerLevelHigherThanCondition), "higherThanLevel", 0), Appears(typeof(AnyCardOnHandHintCondition), "amount", 2), Appears(typeof(PreviewModeActiveHintCondition)), Ends(typeof(PlayerInputHintCondition), "inputAction", Reference("Player/Recycle")), Ends(typeof(PreviewModeActiveHintCondition), "previewModeActive", false) }),
            ["hint_map_rating"] = ("hint_map_rating_title", "hint_map_rating_text", new[] { Appears(typeof(MapRatingPanelOpenedHintCondition)), Ends(typeof(MapRatingPanelClosedHintCondition)) }),
            ["hint_map_goals"] = ("hint_map_goals_title", "hint_map_goals_text", new[] { Appears(typeof(ActiveMapGoalHintCondition)), Ends(typeof(TooltipContinueHintCondition)) }),
            ["hint_challenge_mode"] = ("hint_challenge_mode_title", "hint_challenge_mode_text", new[] { Appears(typeof(ChallengeModeActiveHintCondition)), Ends(typeof(TooltipContinueHintCondition)) }),
            ["hint_challenge_hand"] = ("hint_challenge_hand_title", "hint_challenge_hand_text", new[] { Appears(typeof(SpecificHintCompletedHintCondition), "hintID", "hint_challenge_mode"), Appears(typeof(SpecificHintNotCompletedHintCondition), "hintID", "hint_placing_buildings"), Ends(typeof(AnyBuildingPlacedHintCondition)) }),
        };

        /// <summary>
        /// The prefabs of the configuration's hints: a tooltip hint with its conditions; the merged buildings' hint is a prefab hint
        /// (its own panel over the game menu, closed by its Continue button). The tooltip's Continue button ends the hint it shows.
        /// </summary>
        private static void CreateHintPrefabs(Hints hints, HintTooltipPanelHelper tooltip)
        {
            HintTooltipPanel panel = Get<HintTooltipPanel>(tooltip, "tooltipPanel");
            Button continueButton = Ui<Button>(Get<RectTransform>(panel, "content"), "continueButton");
            PersistentCall.Add(continueButton, tooltip, nameof(HintTooltipPanelHelper.OnContinue));
            Set(panel, "continueButton", continueButton.gameObject);
            Dictionary<string, (string title, string text, HintConditionData[] conditions)> hintPrefabs = HintPrefabs;
            foreach (GameEventSetting setting in hints.GetAllSettings())
            {
                if (setting.Prefab != null || !hintPrefabs.TryGetValue(setting.ID, out (string title, string text, HintConditionData[] conditions) data))
                {
                    continue;
                }
                bool prefabHint = setting.ID == "hint_merged_buildings";
                GameObject prefab = EngineLoop.CreatePrefab(setting.GetName, prefabHint ? typeof(PrefabHint) : typeof(TooltipHint));
                Hint hint = prefab.GetComponent<Hint>();
                Set(hint, "id", setting.ID);
                Set(hint, "titleLocaID", data.title);
                Set(hint, "textLocaID", data.text);
                if (prefabHint)
                {
                    Set(hint, "hintPrefab", HintPanelPrefab(setting.ID));
                }
                if (!Array.Exists(data.conditions, c => typeof(TerraScape.GameEvents.ICanCreateGameEvent).IsAssignableFrom(c.type)))
                {
                    Set(prefab.AddComponent<AnyGameModeStartHintCondition>(), "hintTrigger", HintTrigger.Appears);
                }
                foreach (HintConditionData condition in data.conditions)
                {
                    Component component = prefab.AddComponent(condition.type);
                    Set(component, "hintTrigger", condition.trigger);
                    for (int i = 0; i < condition.fields.Length; i += 2)
                    {
                        Set(component, (string)condition.fields[i], condition.fields[i + 1] is Type required ? prefab.GetComponent(required) : condition.fields[i + 1]);
                    }
                }
                setting.Prefab = prefab;
            }
        }

        /// <summary>A prefab hint's panel: its title and text, and the Continue button that ends the hint.</summary>
        private static GameObject HintPanelPrefab(string id)
        {
            GameObject prefab = EngineLoop.CreatePrefab(id + "_panel", typeof(RectTransform), typeof(PrefabHintHelper));
            PersistentCall.Add(Ui<Button>(prefab.transform, "continueButton"), prefab.GetComponent<PrefabHintHelper>(), nameof(PrefabHintHelper.OnContinue));
            return prefab;
        }

        /// <summary>The game screen's glossary button opens and closes the glossary.</summary>
        private static void CreateGlossaryButton(Transform menu, GameMenu gameMenu)
        {
            MenuButton(menu, "Glossary", Get<GlossaryPanel>(gameMenu, "glossaryPanel"), nameof(GlossaryPanel.TogglePanel));
        }
    }
}
