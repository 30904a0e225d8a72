/*
 * Two-step check that the deck choice or deck tree panel has been opened and then closed again.
 * The first step latches opened; the second returns true once both panels are inactive.
 */
using UnityEngine;

using TerraScape.Gameplay;
using TerraScape.GameEvents;

namespace TerraScape.HintSystem
{
    public class DeckChoiceClosedHintCondition : HintCondition
    {
        private bool opened = false;
        public override void Initialize(GameEvent gameEvent)
        {
            waitCondition = true;
            
            base.Initialize(gameEvent);
        }
        public override bool ConditionCheck()
        {
            if(opened && !Game.currentGame.gameMenu.IsDeckChoiceActive() && !Game.currentGame.gameMenu.IsDeckTreeActive() && CanComplete() )
            {
                return true;
            }
            else if(Game.currentGame.gameMenu.IsDeckChoiceActive() || Game.currentGame.gameMenu.IsDeckTreeActive())
            {
                // opened is only latched while CanComplete() allows it, so an opening seen while
                // blocked does not count toward a later close.
                if(CanComplete() && !opened) opened = true;
            }

            return false;
        }

    }
}
