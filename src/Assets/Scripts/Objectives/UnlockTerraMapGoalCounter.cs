/*
 * Tracks how many of a listed set of terra goal ids are completed, and is created only during a
 * game. Initialize seeds Progress from meta progression and subscribes to the global
 * objective-completed event. Each matching Unlock objective then adds one until OnDestroy
 * unsubscribes. ReachedCounter compares Progress to requiredAmount directly.
 */
using System.Collections.Generic;
using UnityEngine;
using TerraScape.Gameplay;

namespace TerraScape.Objectives
{
    public class UnlockTerraMapGoalCounter : ObjectiveCounter
    {
        [SerializeField] List<string> terraGoalsID = new List<string>();
        [SerializeField] TerraCounterParamter terraCounterParameter;

        public List<string> TerraGoalIds { get => terraGoalsID; set => terraGoalsID = value; }

        public override bool CanCreate()
        {
            if (Game.currentGame == null)
            {
                return false;
            }
            return terraCounterParameter.CanCreate();
        }

        public override ObjectiveCounter Initialize()
        {
            int amtUnlocked = 0;
            // Each listed id that is already completed adds one, so a duplicated id counts twice.
            // E.g. ids A, B and C with A and B done give Progress 2; with requiredAmount 3,
            // completing C as an Unlock objective reaches it.
            for (int i = 0; i < terraGoalsID.Count; i++)
            {
                if (MetaProgression.IsObjectiveCompleted(terraGoalsID[i]))
                {
                    amtUnlocked++;
                }
            }

            Progress = amtUnlocked;

            //When objectives are unlocked during a session or another UnlockTerraCounter unlocks a goal as well
            GlobalObjectiveManager.Instance.onObjectiveCompleted += OnObjectiveCompleted;

            if (stopProgressingIfCheating && alsoFailObjectiveIfCheating && baseObjective == null)
            {
                baseObjective = GetComponent<BaseObjective>();
            }

            return this;
        }

        private void OnObjectiveCompleted(ObjectiveData objectiveData)
        {
            if (objectiveData.ObjectiveType == ObjectiveType.Unlock && terraGoalsID.Contains(objectiveData.uniqueID))
            {
                Progress += 1;
            }
        }

        private void OnDestroy()
        {
            GlobalObjectiveManager.Instance.onObjectiveCompleted -= OnObjectiveCompleted;
        }

        public override bool ReachedCounter()
        {
            return Progress >= requiredAmount;
        }
    }
}
