/*
 * On completion, ends the current game with a configured game-over state, and does nothing when no
 * game exists.
 */
using TerraScape.Gameplay;
using UnityEngine;

namespace TerraScape.Objectives
{
    public class SetGameOverStateCompletion : ObjectiveCompletion, IGroupDescription
	{

		[SerializeField]
		GameOverState gameOverState = GameOverState.ScenarioJustWon;

        /// <summary>
        /// Read only when forceGameOver is false, because the panel call below is skipped for a
        /// forced game over.
        /// </summary>
        [SerializeField, MyBox.ConditionalField(nameof(forceGameOver), true)]
        bool showMapRatingPanel = true;

		[SerializeField]
		bool forceGameOver = false;

        public string GetGroup => "Completion/";

        public override void OnComplete()
        {
            if (Game.currentGame != null)
            {
                Game.currentGame.HandleGameOver(gameOverState, true, forceGameOver);

                if (!forceGameOver && showMapRatingPanel)
                {
                    Game.currentGame.gameMenu.ShowScenarioMapRatingPanel();
                }
            }

        }
    }
}
