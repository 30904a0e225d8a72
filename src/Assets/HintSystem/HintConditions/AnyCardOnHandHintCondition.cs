/*
 * Compares the local player's hand, made of selectable building cards plus extra cards, with
 * amount, either exactly or as a minimum. differentCardTypes counts list entries across both
 * lists. Otherwise each entry's count is summed. The building list must be non-empty, so extra
 * cards alone never satisfy the condition.
 */
using UnityEngine;

using TerraScape.GameEvents;
using TerraScape.Configs;
using TerraScape.Gameplay;

namespace TerraScape.HintSystem
{
    public class AnyCardOnHandHintCondition : HintCondition
    {
        #region Fields

        [SerializeField]
        private bool differentCardTypes = false;

        [SerializeField, Tooltip("if false: is exact or higher")]
        private bool isExactAmount = false;

        [SerializeField]
        private int amount = 1;

        #endregion

        public override void Initialize(GameEvent gameEvent)
        {
            waitCondition = true;
            base.Initialize(gameEvent);
        }
        public override bool ConditionCheck()
        {
            if(Game.currentGame == null )
                return false;

            var cards = Game.currentGame.localPlayer.GetCurrentSelectableBuildings();
            var extraCards = Game.currentGame.localPlayer.GetCurrentSelectableExtraCards();
            if(cards != null && cards.Count > 0 && CanComplete() )
            {
                if(differentCardTypes)
                {
                    // Entry count: buildings [Farm x2] plus extras [one entry x1] gives 2.
                    int cardCount = cards.Count + extraCards.Count;
                    if((isExactAmount && cardCount == amount) || (!isExactAmount && cardCount >= amount) )
                            return true;
                }
                else
                {
                    // Summed copies: the same hand, buildings [Farm x2] plus extras [x1], gives 2
                    // + 1 = 3.
                    int iHaveCount = 0;
                    for (int i = 0; i < cards.Count; i++)
                        iHaveCount += cards[i].count;
                    for (int i = 0; i < extraCards.Count; i++)
                        iHaveCount += extraCards[i].count;
                    
                    if((isExactAmount && iHaveCount == amount) || (!isExactAmount && iHaveCount >= amount) )
                            return true;
                }
            }
            return false;
        }
    }
}
