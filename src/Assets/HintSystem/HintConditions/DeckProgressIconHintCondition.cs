/*
 * Looks up the active deck progress element for the configured deckType and returns true when one
 * exists and is visible. With no current game, Initialize returns early without setting
 * waitCondition or calling base.
 */
using UnityEngine;

using TerraScape.GameEvents;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.UI;

namespace TerraScape.HintSystem
{
    public class DeckProgressIconHintCondition : HintCondition
    {
        #region Fields

        [SerializeField]
        private DeckType deckType;

        #endregion

        public override void Initialize(GameEvent gameEvent)
        {
            if(Game.currentGame == null)
                return;

            waitCondition = true;
            base.Initialize(gameEvent);
        }

        public override bool ConditionCheck()
        {
            DeckProgress element = Game.currentGame.gameMenu.GetActiveDeckProgressByType(deckType);

            // A missing element for the deck type is treated as not visible.
            if(element != null && element.IsVisible && CanComplete())
                return true;
                
            return false;
        }
    }
}
