using TerraScape.Objectives;
using TerraScape.UI;
using TMPro;
using UnityEngine;
using static TerraScape.Host.Scenes;

namespace TerraScape.Host
{
    /// <summary>The game scene's objectives: the objective panel with its entries, and the objective dialog.</summary>
    public static partial class GameScene
    {
        /// <summary>
        /// The objective panel, shown once an objective is in it: a line for each map goal and quest (its description, progress and rewards),
        /// a line for each map requirement (coloured by its state, with what meeting it brings, going once met or failed), and the line of the map's highscore; the objective dialog, with its text and its Close Dialog button.
        /// </summary>
        private static void CreateObjectivePanel(Transform menu, GameMenu gameMenu)
        {
            ObjectivePanel panel = HiddenPanel<ObjectivePanel>(menu);
            Transform content = Get<RectTransform>(panel, "content");
            Set(panel, "mapObjectiveContainer", Ui<RectTransform>(content, "mapObjectiveContainer"));
            Set(panel, "mapRequirementContainer", Ui<RectTransform>(content, "mapRequirementContainer"));

            GameObject objective = EngineLoop.CreatePrefab("Objective", typeof(RectTransform), typeof(UiObjective));
            Set(objective.GetComponent<UiObjective>(), "rewardPrefab", EngineLoop.CreatePrefab("ObjectiveReward", typeof(RectTransform), typeof(UiObjectiveReward)));
            Set(panel, "mapObjectivePrefab", objective);

            GameObject requirement = EngineLoop.CreatePrefab("MapRequirement", typeof(RectTransform), typeof(UiMapGoalObjective));
            UiMapGoalObjective uiRequirement = requirement.GetComponent<UiMapGoalObjective>();
            Set(uiRequirement, "textLocaField", Ui<TerraScape.Loca.TMPLocalization>(requirement.transform, "requirementText"));
            System.Type stateType = typeof(UiMapGoalObjective).GetNestedType("UiState", System.Reflection.BindingFlags.NonPublic);
            TerraScape.GameEvents.GameEventState[] gameStates = { TerraScape.GameEvents.GameEventState.Started, TerraScape.GameEvents.GameEventState.Completed, TerraScape.GameEvents.GameEventState.Failed };
            Color[] colors = { Color.white, Color.green, Color.red };
            System.Array states = System.Array.CreateInstance(stateType, gameStates.Length);
            for (int i = 0; i < gameStates.Length; i++)
            {
                // a met or failed requirement's line goes after a second
                object state = System.Activator.CreateInstance(stateType);
                Set(state, "state", gameStates[i]);
                Set(state, "textColor", colors[i]);
                UiDestroyEvent destroyEvent = new UiDestroyEvent();
                Set(destroyEvent, "destroyTriggerType", i == 0 ? UiDestroyEvent.DestroyTriggerType.None : UiDestroyEvent.DestroyTriggerType.FixedDuration);
                Set(state, "destroyEvent", destroyEvent);
                states.SetValue(state, i);
            }
            Set(uiRequirement, "states", states);

            // what meeting the requirement brings: an element of each displayed kind, with its text and amount
            GameObject element = EngineLoop.CreatePrefab("MapRequirementCompletionElement", typeof(RectTransform), typeof(UiObjectiveCompletionElement));
            Set(element.GetComponent<UiObjectiveCompletionElement>(), "textLoca", Ui<TerraScape.Loca.TMPLocalization>(element.transform, "completionText"));
            GameObject completion = EngineLoop.CreatePrefab("MapRequirementCompletion", typeof(RectTransform), typeof(UiObjectiveCompletionContainer));
            System.Type settingType = typeof(UiObjectiveCompletionContainer).GetNestedType("UiCompletionSettings", System.Reflection.BindingFlags.NonPublic);
            CompletionDisplayType[] displayTypes = { CompletionDisplayType.UiMetaReward, CompletionDisplayType.BuildingCard, CompletionDisplayType.SpecialCard, CompletionDisplayType.Score,
                CompletionDisplayType.UnlockBuilding, CompletionDisplayType.GenericText, CompletionDisplayType.GenericAmountAndIcon, CompletionDisplayType.GenericVariant };
            System.Array settings = System.Array.CreateInstance(settingType, displayTypes.Length);
            for (int i = 0; i < displayTypes.Length; i++)
            {
                object setting = System.Activator.CreateInstance(settingType);
                Set(setting, "displayType", displayTypes[i]);
                Set(setting, "completionElementPrefab", element);
                settings.SetValue(setting, i);
            }
            Set(completion.GetComponent<UiObjectiveCompletionContainer>(), "settings", settings);
            Set(uiRequirement, "completionPrefab", completion.GetComponent<UiObjectiveCompletionContainer>());
            Set(panel, "mapRequirementPrefab", requirement);

            Set(panel, "highscoreObjectivePrefab", EngineLoop.CreatePrefab("HighscoreObjective", typeof(RectTransform), typeof(UiHighscoreObjective)));
            Set(gameMenu, "objectivePanel", panel);

            ObjectiveDialogPanel dialog = HiddenPanel<ObjectiveDialogPanel>(menu);
            Transform dialogContent = Get<RectTransform>(dialog, "content");
            Set(dialog, "textLoca", Ui<TerraScape.Loca.TMPLocalization>(dialogContent, "dialogText"));
            MenuButton(dialogContent, "Close Dialog", dialog, nameof(ObjectiveDialogPanel.Close));
        }
    }
}
