/*
 * Returns true while the game menu reports the map rating panel as not open, as long as
 * CanComplete() allows it.
 */
using UnityEngine;

using TerraScape.GameEvents;
using TerraScape.Gameplay;
using TerraScape.Objectives;

namespace TerraScape.HintSystem
{
    public class MapRatingPanelClosedHintCondition : HintCondition
    {
        public override void Initialize(GameEvent gameEvent)
        {
            waitCondition = true;
            base.Initialize(gameEvent);
        }

        public override bool ConditionCheck()
        {
            if( Game.currentGame != null && 
             MapRatingPanelState() && CanComplete() )
            {
                return true;
            }

            return false;
        }

        bool MapRatingPanelState()
        {
            // The menu state is inverted, so a false panel state counts as closed.
            return !Game.currentGame.gameMenu.GetMapRatingPanelState();
        }
    }
}
