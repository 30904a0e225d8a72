/*
 * Records the size of the local player's selectable building list while deck selection is
 * triggered. It completes when the list later grows past that record.
 */
using UnityEngine;

using TerraScape.GameEvents;
using TerraScape.Gameplay;

namespace TerraScape.HintSystem
{
    public class DrawNewDeckHintCondition : HintCondition
    {
        /// <summary>
        /// Stays 0 until a selection has been seen, so before that, any non-empty list counts as an
        /// increase.
        /// </summary>
        private int deckCountOnOpenSelection;
        public override void Initialize(GameEvent gameEvent)
        {
            waitCondition = true;
            base.Initialize(gameEvent);
        }

        public override bool ConditionCheck()
        {
            if(Game.currentGame.deckSelectionTriggered)
            {
                // Refreshed on every check during selection. The comparison below can only succeed
                // after the flag clears, for example a snapshot of 3 followed by 4 cards.
                deckCountOnOpenSelection = Game.currentGame.localPlayer.GetCurrentSelectableBuildings().Count;
            }
            
            if(gameEvent.IsActive && Game.currentGame.localPlayer.GetCurrentSelectableBuildings().Count > deckCountOnOpenSelection && CanComplete())
                return true;

            return false;
        }

    }
}
