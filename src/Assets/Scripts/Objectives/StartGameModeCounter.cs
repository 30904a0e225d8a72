/*
 * Counts game starts for a game mode: the first value read on an instance is one more than the
 * stored progress, and every later read returns progress unchanged.
 */
using UnityEngine;
using TerraScape.Gameplay;

namespace TerraScape.Objectives
{
    public class StartGameModeCounter : ObjectiveCounter
    {
        [SerializeField] GameModeCounterParameter gameModeCounterParameter;

        private bool started;

        public override bool CanCreate()
        {
            return gameModeCounterParameter.CanCreate();
        }

        /// <summary>
        /// Does not call base.Initialize; it only looks up baseObjective when both cheating flags
        /// are set.
        /// </summary>
        public override ObjectiveCounter Initialize()
        {
            if(stopProgressingIfCheating && alsoFailObjectiveIfCheating && baseObjective == null)
            {
                baseObjective = GetComponent<BaseObjective>();
            }
            return this;
        }

        protected override int GetCurrentValue()
        {
            if (!started)
            {
                started = true;
                LastValue = Progress;
                return Progress + 1;
            }
            return Progress;
        }
    }
}
