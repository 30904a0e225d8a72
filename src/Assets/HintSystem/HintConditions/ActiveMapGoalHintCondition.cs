/*
 * Reports whether the map goal objective type picked in the inspector is currently running, by
 * asking GlobalObjectiveManager about the matching objective class. The check runs only while
 * CanComplete() allows it.
 */
using UnityEngine;

using Steamworks;

using TerraScape.GameEvents;
using TerraScape.Gameplay;
using TerraScape.Configs;
using TerraScape.Objectives;
using TerraScape.UI;

namespace TerraScape.HintSystem
{
    public  class ActiveMapGoalHintCondition : HintCondition
    {
        #region Fields

        [SerializeField, Tooltip("Currently Supported: Map Goal & Unlock | Map Goal is a MapGoalObjective created every time the map starts. Unlock is a UnlockMapGoalObjective a hybrid map goal created till completed and the progression is saved in the save game and state is saved in the meta data.")]
        private ActiveMapGoalType objectiveType = ActiveMapGoalType.MapGoalObjective;

        #endregion

        /// <summary>
        /// Each value picks the generic type that ConditionCheck passes to
        /// GlobalObjectiveManager.IsObjectiveActive. A new value needs its own branch there, or
        /// ConditionCheck returns false for it.
        /// </summary>
        public enum ActiveMapGoalType
        {
            MapGoalObjective,
            UnlockMapGoalObjective

        }

        public override void Initialize(GameEvent gameEvent)
        {
            waitCondition = true;
            base.Initialize(gameEvent);
        }
        public override bool ConditionCheck()
        {
           // CanComplete() is checked first, so neither objective query runs while the base gate
           // holds completion back.
           if(CanComplete())
           {
                if(objectiveType == ActiveMapGoalType.MapGoalObjective && GlobalObjectiveManager.IsObjectiveActive<MapGoalObjective>())
                    return true;

                else if (objectiveType == ActiveMapGoalType.UnlockMapGoalObjective && GlobalObjectiveManager.IsObjectiveActive<UnlockMapGoalObjective>())
                    return true;

            }

            return false;
        }
    }
}
