/*
 * Returns true while either the deck choice panel or the deck tree panel is active and
 * CanComplete() allows it. It stops returning true as soon as both panels are closed.
 */
using UnityEngine;

using TerraScape.GameEvents;
using TerraScape.Gameplay;

namespace TerraScape.HintSystem
{
    public class DeckChoiceOpenedHintCondition : HintCondition
    {
        public override void Initialize(GameEvent gameEvent)
        {
            waitCondition = true;
            base.Initialize(gameEvent);
        }

        public override bool ConditionCheck()
        {
            if(Game.currentGame.gameMenu.IsDeckChoiceActive() || Game.currentGame.gameMenu.IsDeckTreeActive() )
            {
                if(CanComplete())
                    return true;
            }
           
            return false;
        }

    }
}
