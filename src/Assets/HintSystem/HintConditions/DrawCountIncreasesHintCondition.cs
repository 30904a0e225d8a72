/*
 * Returns true when the local player has selectable decks and the player's level lies inside
 * optional inclusive bounds, as long as CanComplete() allows it.
 */
using UnityEngine;
using MyBox;

using Steamworks;

using TerraScape.GameEvents;
using TerraScape.Gameplay;
using TerraScape.Configs;

namespace TerraScape.HintSystem
{
    public class DrawCountIncreasesHintCondition : HintCondition
    {
        #region Fields

        [SerializeField]
        private bool checkMinPlayerLevel = false;

        /// <summary>
        /// MyBox's ConditionalField shows this level in the inspector only when its check flag is
        /// set. The flag alone decides whether the level is used.
        /// </summary>
        [SerializeField, ConditionalField(nameof(checkMinPlayerLevel))]
        private int minPlayerLevel;

        [SerializeField]
        private bool checkMaxPlayerLevel = false;

        [SerializeField, ConditionalField(nameof(checkMaxPlayerLevel))]
        private int maxPlayerLevel;

        #endregion

        public override void Initialize(GameEvent gameEvent)
        {
            waitCondition = true;
            base.Initialize(gameEvent);
        }

        public override bool ConditionCheck()
        {
            if(Game.currentGame.localPlayer != null && Game.currentGame.localPlayer.HasSelectableDecks())
            {
                // Both bounds are inclusive. Example: with min 3 and max 5, level 5 passes and
                // level 6 fails. A disabled bound is skipped entirely.
                if(!checkMinPlayerLevel || Game.currentGame.localPlayer.GetCurrentLevel() >= minPlayerLevel )
                {
                    if(!checkMaxPlayerLevel || Game.currentGame.localPlayer.GetCurrentLevel() <= maxPlayerLevel )
                    {
                        if(CanComplete())
                            return true;
                    }
                }
            }
           
            return false;
        }

    }
}
