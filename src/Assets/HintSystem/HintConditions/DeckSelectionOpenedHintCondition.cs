/*
 * Returns true once the game's deckSelectionTriggered flag is set and CanComplete() allows it.
 */
using UnityEngine;

using TerraScape.GameEvents;
using TerraScape.Gameplay;

namespace TerraScape.HintSystem
{
    public class DeckSelectionOpenedHintCondition : HintCondition
    {
        public override void Initialize(GameEvent gameEvent)
        {
            waitCondition = true;
            base.Initialize(gameEvent);
        }

        public override bool ConditionCheck()
        {
            if(Game.currentGame.deckSelectionTriggered && CanComplete())
                return true;

            return false;
        }

    }
}
