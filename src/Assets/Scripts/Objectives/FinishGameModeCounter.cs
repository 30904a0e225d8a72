/*
 * Counts one finish when the local player's game-over state is in a configured list. The
 * constructor defaults that list to MPGameOver and MPMapFull; values serialized in the inspector
 * replace these defaults when the component loads. Initialize returns itself without calling
 * base.Initialize. It fetches baseObjective only when both cheating flags are set.
 */
using System.Collections.Generic;
using TerraScape.Gameplay;
using TerraScape.Networking;
using TerraScape.UI;
using UnityEngine;

namespace TerraScape.Objectives
{
    public class FinishGameModeCounter : ObjectiveCounter
    {
        [SerializeField] GameModeCounterParameter gameModeCounterParameter;
        
        [SerializeField] List<GameOverState> gameOverStates;

        bool finished;
        
        public FinishGameModeCounter()
        {
            List<GameOverState> gameOverStates = new List<GameOverState>();
            gameOverStates.Add(GameOverState.MPGameOver);
            gameOverStates.Add(GameOverState.MPMapFull);
            this.gameOverStates = gameOverStates;
        }
        public override bool CanCreate()
        {
            return gameModeCounterParameter.CanCreate();
        }
        public override ObjectiveCounter Initialize()
        {
            if (stopProgressingIfCheating == true && alsoFailObjectiveIfCheating == true)
            {
                if (baseObjective == null) baseObjective = GetComponent<BaseObjective>();
            }
            return this;
        }
        protected override int GetCurrentValue()
        {
            // The finished latch makes the +1 happen once. Example: with Progress 0 and a matching
            // state, the first call returns 1, and later calls return Progress unchanged.
            if (this.finished == false && gameOverStates.Contains(Game.currentGame.localPlayer.GetGameOverState()))
            {
                finished = true;
                LastValue = Progress;
                return Progress + 1; //counts as completed.
            }
            LastValue = Progress;
            return Progress;
        }
    }
}
