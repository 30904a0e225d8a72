/*
 * Returns true when the keep button's active state equals keepButtonActive, optionally only at one
 * exact keep level. CanComplete() must also allow it.
 */
using UnityEngine;
using MyBox;

using Steamworks;

using TerraScape.GameEvents;
using TerraScape.Gameplay;

namespace TerraScape.HintSystem
{
    public class KeepUpgradeAvailableHintCondition : HintCondition
    {
        #region Fields

        [SerializeField]
        private bool checkKeepLevel = false;

        [SerializeField, ConditionalField(nameof(checkKeepLevel))]
        private int keepLevel = 1;

        /// <summary>
        /// The expected button state. Setting it to false makes the condition track the button
        /// being inactive.
        /// </summary>
        [SerializeField]
        private bool keepButtonActive = true;

        #endregion

        public override void Initialize(GameEvent gameEvent)
        {
            waitCondition = true;
            base.Initialize(gameEvent);
        }

        public override bool ConditionCheck()
        {
            if(Game.currentGame.localPlayer != null && KeepUpgrade() && CanComplete())
                return true;

            return false;
        }

        private bool KeepUpgrade()
        {
            // With checkKeepLevel off, any keep level passes. Example: checkKeepLevel on with
            // keepLevel 1, and a keep at level 2, fails before the button is even read.
            if(!checkKeepLevel || Game.currentGame.localPlayer.GetCurrentKeepLevel() == keepLevel )
            {
                if( Game.currentGame.gameMenu.IsKeepButtonActive() == keepButtonActive )
                    return true;
            }


            return false;
        }

    }
}
