/*
 * Polls every tick and fires once CanComplete allows it and the local player's own built merged
 * buildings number exactly mergedBuildingsCount.
 */
using TerraScape.GameEvents;
using TerraScape.Gameplay;
using UnityEngine;

namespace TerraScape.HintSystem
{
    public class MergedBuildingHintCondition : HintCondition
    {
        [SerializeField] private int mergedBuildingsCount = 1;

        public override void Initialize(GameEvent gameEvent)
        {
            waitCondition = true;
            base.Initialize(gameEvent);
        }

        public override bool ConditionCheck()
        {
            // Uses equality, so with the default of 1 a player who already owns two such buildings
            // when polling starts never satisfies it.
            if (Game.currentGame.localPlayer != null && Game.currentGame.localPlayer.GetOwnBuiltMergedBuildings().Count == mergedBuildingsCount && CanComplete())
            {
                return true;
            }

            return false;
        }
    }
}
