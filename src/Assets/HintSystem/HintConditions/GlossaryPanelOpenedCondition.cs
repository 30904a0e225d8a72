/*
 * Returns true while the game menu reports the glossary panel as open and CanComplete() allows it.
 */
using UnityEngine;

using TerraScape.GameEvents;
using TerraScape.Gameplay;
using TerraScape.Objectives;

namespace TerraScape.HintSystem
{
    public class GlossaryPanelOpenedCondition : HintCondition
    {
        public override void Initialize(GameEvent gameEvent)
        {
            waitCondition = true;
            base.Initialize(gameEvent);
        }
        public override bool ConditionCheck()
        {
            // The current-game null check comes first, so GlossaryPanelState never reads a missing
            // game.
            if( Game.currentGame != null && 
                 GlossaryPanelState() && CanComplete() )
            {
                return true;
            }

            return false;
        }

        bool GlossaryPanelState()
        {
            return Game.currentGame.gameMenu.GetGlossaryPanelState();
        }
    }
}
