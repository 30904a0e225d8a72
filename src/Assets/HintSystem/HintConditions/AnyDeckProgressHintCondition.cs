/*
 * Returns true as soon as the local player has at least one built building and CanComplete()
 * allows it.
 */
using UnityEngine;

using TerraScape.GameEvents;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.UI;

namespace TerraScape.HintSystem
{
    public class AnyDeckProgressHintCondition : HintCondition
    {
        public override void Initialize(GameEvent gameEvent)
        {
            waitCondition = true;
            base.Initialize(gameEvent);
        }
        public override bool ConditionCheck()
        {
            // A null local player short-circuits before its building list is read.
            if(Game.currentGame.localPlayer != null && Game.currentGame.localPlayer.GetOwnBuiltBuildings().Count > 0 &&  CanComplete())
                return true;

            return false;
        }
    }
}
