/*
 * Counts how many of the listed map goals are completed. The target is set to the size of the
 * list, so the counter is reached only when every listed goal is completed. Creation needs a
 * running game and approval from the terra parameter.
 */
using TerraScape.Gameplay;
using TerraScape.Loca;
using UnityEngine;

namespace TerraScape.Objectives
{
    public class AllMapGoalsCompletedCounter : ObjectiveCounter, IGroupDescription
    {
        [SerializeField]
        private TerraCounterParamter terraCounterParamter;
        [SerializeField]
        private MapGoalObjective[] mapGoalObjectives;

        public string GetGroup => "Dependency/";

        public override bool CanCreate()
        {
            if (Game.currentGame == null)
                return false;

            return terraCounterParamter.CanCreate();
        }

        public override ObjectiveCounter Initialize()
        {
            // The target is the list length: for example, three listed goals require all three to
            // be completed. It is set before base.Initialize runs.
            requiredAmount = mapGoalObjectives.Length;
            return base.Initialize();
        }

        protected override int GetCurrentValue()
        {
            int count = 0;
            for (int i = 0; i < mapGoalObjectives.Length; i++)
            {
                ObjectiveData data = GlobalObjectiveManager.GetObjectiveData(mapGoalObjectives[i].ID, ObjectiveType.MapGoal);
                // Goals without saved data are not counted, and neither are goals in any state
                // other than Completed.
                if (data != null && data.state == GameEvents.GameEventState.Completed)
                    count++;
            }

            return count;
        }
    }
}
