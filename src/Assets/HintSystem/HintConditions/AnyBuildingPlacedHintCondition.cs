/*
 * Returns true once the local player owns at least amount built buildings, and CanComplete()
 * allows it. Keep buildings can be left out of the count. Only an at-least comparison is made
 * here, never an exact one.
 */
using UnityEngine;

using TerraScape.GameEvents;
using TerraScape.Configs;
using TerraScape.Gameplay;

namespace TerraScape.HintSystem
{
    public class AnyBuildingPlacedHintCondition : HintCondition
    {
        #region Fields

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

            var buildings = Game.currentGame.localPlayer.GetOwnBuiltBuildings();
            // No current game, or a null or empty building list, returns false.
            if(buildings != null && buildings.Count > 0 && CanComplete() )
            {
                if(excludeKeep)
                {
                    // Example: built [Keep, Farm] with amount 2. With excludeKeep the count is 1
                    // (false); without it the list length is 2 (true).
                    int iHaveCount = 0;
                    for (int i = 0; i < buildings.Count; i++)
                        if(buildings[i].buildingType != BuildingType.Keep )
                            iHaveCount++;
                        
                    if(iHaveCount >= amount )
                        return true;
                }
                else
                {
                    if(buildings.Count >= amount )
                        return true;
                }
            }
            return false;
        }
    }
}
