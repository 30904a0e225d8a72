/*
 * Sums the ranking of every terra and challenge highscore entry, each cast to an integer, into one
 * medal total. Creation needs a running game, and Initialize must cache the shared highscore data
 * before GetCurrentValue reads it.
 */
using TerraScape.Gameplay;

namespace TerraScape.Objectives
{
    public class GlobalHighscoreMedalCounter : ObjectiveCounter
    {
        private HighscoreData highscore;

		public override bool CanCreate()
		{
			if (Game.currentGame == null)
			{
				return false;
			}

			return base.CanCreate();
		}

		public override ObjectiveCounter Initialize()
		{
			highscore = GameManager.highscores;

			return base.Initialize();
		}

		protected override int GetCurrentValue()
		{
			int progress = GetTerraCount() + GetChallengeCount();

			return progress;
		}

		private int GetChallengeCount()
		{
			int progress = 0;
			for(int i = 0; i < highscore.challengeDatas.Count; ++i)
			{
				// Each entry adds its ranking's integer value, not one per entry.
				progress += (int)highscore.challengeDatas[i].ranking;
			}
			return progress;
		}
		
		private int GetTerraCount()
		{
			int progress = 0;
			for(int i = 0; i < highscore.highscoreDatas.Count; ++i)
			{
				progress += (int)highscore.highscoreDatas[i].ranking;
			}
			return progress;
		}
    }
}
