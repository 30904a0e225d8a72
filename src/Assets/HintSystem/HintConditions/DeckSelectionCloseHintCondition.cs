/*
 * Returns true while the owning event is active, deck selection is not triggered and CanComplete()
 * allows it.
 */
using UnityEngine;

using TerraScape.GameEvents;
using TerraScape.Gameplay;

namespace TerraScape.HintSystem
{
    public class DeckSelectionCloseHintCondition : HintCondition
    {
        public override void Initialize(GameEvent gameEvent)
        {
            waitCondition = true;
            
            base.Initialize(gameEvent);
        }
        public override bool ConditionCheck()
        {
            if(gameEvent.IsActive && !Game.currentGame.deckSelectionTriggered && CanComplete())
            {
                return true;
            }

            return false;
        }

    }
}
