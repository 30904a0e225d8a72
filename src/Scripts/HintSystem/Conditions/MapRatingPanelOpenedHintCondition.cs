/*
 * Polls every tick until a game exists and its menu reports the map rating panel state as true. It
 * then fires the hint once CanComplete allows it.
 */
using TerraScape.GameEvents;
using TerraScape.Gameplay;
using UnityEngine;

namespace TerraScape.HintSystem
{
    public class MapRatingPanelOpenedHintCondition : HintCondition
    {

        public override void Initialize(GameEvent gameEvent)
        {
            // Must be set before base.Initialize, which registers the per-tick polling only when
            // this flag is already true.
            waitCondition = true;
            base.Initialize(gameEvent);
        }

        public override bool ConditionCheck()
        {
            // Short-circuiting means the menu is queried only after the game is known to exist.
            if (Game.currentGame != null && MapRatingPanelState() && CanComplete())
            {
                return true;
            }

            return false;
        }

        private bool MapRatingPanelState()
        {
            return Game.currentGame.gameMenu.GetMapRatingPanelState();
        }

    }
}
