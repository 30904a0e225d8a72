/*
 * Returns true when the local player's keep is exactly at keepLevel and CanComplete() allows it.
 */
using UnityEngine;
using MyBox;

using Steamworks;

using TerraScape.GameEvents;
using TerraScape.Gameplay;

namespace TerraScape.HintSystem
{
    public class KeepHasBeenUpgradedHintCondition : HintCondition
    {
        #region Fields

        [SerializeField]
        private int keepLevel = 2;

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
            // Exact match only: with keepLevel 2, a keep at level 3 returns false.
            if(Game.currentGame.localPlayer.GetCurrentKeepLevel() == keepLevel )
                return true;


            return false;
        }
    }
}
