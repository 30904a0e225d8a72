/*
 * Allows an objective only when each listed map goal has saved data and has left the Started
 * state.
 */
using MyBox;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Loca;
using UnityEngine;

namespace TerraScape.Objectives
{
    public class CompletedMapGoalsCondition : ObjectiveCondition, IGroupDescription
    {
        [SerializeField]
        private MapGoalObjective[] mapGoalObjectives;

        public string GetGroup => "Dependency/";

        public override bool CanCreate()
        {
            // No listed goals means there is nothing to wait for, so the condition passes.
            if (mapGoalObjectives == null || mapGoalObjectives.Length == 0)
                return true;

            for (int i = 0; i < mapGoalObjectives.Length; i++)
            {
                ObjectiveData data = GlobalObjectiveManager.GetObjectiveData(mapGoalObjectives[i].ID, ObjectiveType.MapGoal);
                // A goal with no saved data, or one still Started, blocks creation. Any other
                // state counts as finished here.
                if (data == null || data.state == GameEvents.GameEventState.Started)
                    return false;
            }

            return true;
        }
    }
}
