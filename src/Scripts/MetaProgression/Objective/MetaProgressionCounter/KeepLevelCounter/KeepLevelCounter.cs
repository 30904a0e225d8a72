using UnityEngine;
using TerraScape.Gameplay;

namespace TerraScape.Objectives
{
    public class KeepLevelCounter : ObjectiveCounter
    {
		/// <summary> Terra counter parameter with maps that should count towards the counter. </summary>
        [SerializeField]
        private TerraCounterParamter terraCounterParamter;

		/// <summary>
		/// If set to true, the counter will not increase all the time, but only check the players keep level. This can be used when a meta objective should be explicit solved at a specific keep level.
		/// </summary>
		[SerializeField, Tooltip(
            @"When a meta objective should track the specific keep level rather than increasing the counter every time the keep is leveled")]
        private bool exactKeepLevel;

        public override bool CanCreate()
        {
            if (Game.currentGame == null)
            {
                return false;
            }

            return terraCounterParamter.CanCreate();
        }

        protected override int GetCurrentValue()
        {
            if (Game.currentGame == null)
            {
                return 0;
            }

            int keepLevel = Game.currentGame.localPlayer.GetCurrentKeepLevel();
            if (keepLevel < 0)
            {
                return 0;
            }

            return keepLevel;
        }

        public override bool ReachedCounter()
        {
            if (exactKeepLevel)
            {
                int keepLevel = GetCurrentValue();
                Progress = keepLevel > Progress ? keepLevel : Progress;
                return Progress >= requiredAmount;
            }
            
            return base.ReachedCounter();
        }
    }
}
