/*
 * Polls every tick and fires once the local player's current level is strictly below
 * lowerThanLevel. ConditionCheck does not call CanComplete, so a required condition and the
 * trigger kind are not consulted.
 */
using TerraScape.GameEvents;
using TerraScape.Gameplay;
using UnityEngine;

namespace TerraScape.HintSystem
{
    public class PlayerLevelLowerThanCondition : HintCondition
    {
        [SerializeField] private int lowerThanLevel;

        public override void Initialize(GameEvent gameEvent)
        {
            // Without a game or local player it returns before base.Initialize, so no polling is
            // registered and this condition never fires.
            if (Game.currentGame == null || Game.currentGame.localPlayer == null)
            {
                return;
            }

            waitCondition = true;
            base.Initialize(gameEvent);
        }

        public override bool ConditionCheck()
        {
            return Game.currentGame.localPlayer.GetCurrentLevel() < lowerThanLevel;
        }
    }
}
