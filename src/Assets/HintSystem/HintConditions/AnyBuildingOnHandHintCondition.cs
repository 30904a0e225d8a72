/*
 * Counts the local player's selectable building cards and compares the total to amount, either
 * exactly or as a minimum. With differentBuildingTypes set, each list entry counts once. Otherwise
 * each entry's count field is added up. excludeKeep leaves Keep entries out of either total,
 * except in the distinct-types branch without exclusion, which uses the raw list length.
 */
using UnityEngine;

using TerraScape.GameEvents;
using TerraScape.Configs;
using TerraScape.Gameplay;

namespace TerraScape.HintSystem
{
    public class AnyBuildingOnHandHintCondition : HintCondition
    {
        #region Fields

        /// <summary>
        /// When true, the hand is counted by entries rather than by stacked copies. Example hand
        /// [Keep x1, Farm x3] with amount 2 as a minimum: excluding Keep gives 1 (false), and
        /// including it gives 2 (true).
        /// </summary>
        [SerializeField]
        private bool differentBuildingTypes = false;

        [SerializeField, Tooltip("if false: is exact or higher")]
        private bool isExactAmount = false;

        [SerializeField]
        private bool excludeKeep = true;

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
            // A null or empty card list returns false before any counting. CanComplete() gates
            // every branch.
            if(cards != null && cards.Count > 0 && CanComplete() )
            {
                if(differentBuildingTypes)
                {
                    if(excludeKeep)
                    {
                        int iHaveCount = 0;
                        for (int i = 0; i < cards.Count; i++)
                            if(cards[i].buildingType != BuildingType.Keep )
                                iHaveCount++;
                        
                        if((isExactAmount && iHaveCount == amount) || (!isExactAmount && iHaveCount >= amount) )
                            return true;
                    }

                    else
                    {
                        if((isExactAmount && cards.Count == amount) || (!isExactAmount && cards.Count >= amount) )
                            return true;
                    }
                }

                else
                {
                    // Stacked total: for the example hand [Keep x1, Farm x3], excluding Keep gives
                    // 3 and including it gives 4.
                    int iHaveCount = 0;
                    for (int i = 0; i < cards.Count; i++)
                    {
                        if(!excludeKeep || cards[i].buildingType != BuildingType.Keep)
                            iHaveCount += cards[i].count;
                    }
                    
                    if((isExactAmount && iHaveCount == amount) || (!isExactAmount && iHaveCount >= amount) )
                            return true;
                }
            }
            return false;
        }
    }
}
