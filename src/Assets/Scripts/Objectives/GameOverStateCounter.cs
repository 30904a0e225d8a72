/*
 * Completes when the local player's game-over state equals the configured state, SPWon by default.
 * Initialize forces requiredAmount to 1, and GetCurrentValue returns only 0 or 1, so the counter
 * is binary. Creation needs a running game and approval from the terra parameter.
 */
using TerraScape.Gameplay;
using TerraScape.Networking;
using TerraScape.UI;
using UnityEngine;

namespace TerraScape.Objectives
{
    public class GameOverStateCounter : ObjectiveCounter
    {
        [SerializeField] GameOverState gameOverState = GameOverState.SPWon;
        
        [SerializeField] private TerraCounterParamter terraCounterParamter;

        public override bool CanCreate()
        {
            if (Game.currentGame == null) return false;
            return terraCounterParamter.CanCreate();
        }
        public override ObjectiveCounter Initialize()
        {
            requiredAmount = 1;
            return base.Initialize();
        }
        protected override int GetCurrentValue()
        {
            if (Game.currentGame == null) return 0;
            if (Game.currentGame.localPlayer.GetGameOverState() != gameOverState) return 0;
            return 1;
        }
    }
}
