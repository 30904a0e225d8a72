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
        /// a line for each map requirement, and the line of the map's highscore; the objective dialog, with its text and its Close Dialog button.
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
            Set(uiRequirement, "states", System.Array.CreateInstance(typeof(UiMapGoalObjective).GetNestedType("UiState", System.Reflection.BindingFlags.NonPublic), 0));
            Set(uiRequirement, "completionPrefab", null);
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
