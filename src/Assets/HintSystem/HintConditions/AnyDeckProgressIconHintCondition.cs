/*
 * Returns true when any deck progress element that the game menu reports as active is visible,
 * while CanComplete() allows it. With no current game, Initialize returns early, so neither
 * waitCondition nor the base initialization is set up.
 */
using UnityEngine;

using TerraScape.GameEvents;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.UI;

namespace TerraScape.HintSystem
{
    public class AnyDeckProgressIconHintCondition : HintCondition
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
            // The active deck progress elements are only fetched once CanComplete() passes. The
            // first visible one ends the search.
            if(CanComplete())
            {
                var elements = Game.currentGame.gameMenu.GetActiveDeckProgresses();
                foreach (DeckProgress element in elements)
                {
                    if(element.IsVisible)
                        return true;
                }
            }
            return false;
        }
    }
}
