/*
 * Counts progress towards earning a medal of at least the configured ranking. In a running game it
 * reads the local player's highest medal value. In the main menu it can instead read a stored
 * periodic challenge score. Initialize seeds LastValue and the reachedMedal flag, so the one-step
 * increment in GetCurrentValue happens at most once per initialization.
 */
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Loca;
using TerraScape.Utilities;
using UnityEngine;

namespace TerraScape.Objectives
{
	/// <summary>
	/// Medal counter.
	/// </summary>
    public class MedalCounter : ObjectiveCounter
    {
        /// <summary> The required map ranking. </summary>
        [SerializeField]
        private MapRanking mapRanking;

		/// <summary> Should the keep level be 1 for the medal to count. </summary>
        [SerializeField]
        private bool keepLevelOne;
		
		[SerializeField] 
		private TerraCounterParamter optionalTerraCounterParameter = null;

		[SerializeField] 
		private ChallengeMapCounterParameter optionalChallengeMapParameter = null;

		[SerializeField] 
		private bool validateChallengeInMainMenu = false;

        private bool reachedMedal;

		public override ObjectiveCounter Initialize()
        {
			if(Game.currentGame != null)
			{
				LastValue = Game.currentGame.localPlayer.GetGameStats().highestMedalValue;
			}

            // The ranking enum is compared as an integer against highestMedalValue, so a medal
            // already held at start leaves reachedMedal true and no increment follows.
            reachedMedal = LastValue >= (int)mapRanking;
            OnlyAdditive = true;

			if (stopProgressingIfCheating && alsoFailObjectiveIfCheating && baseObjective == null)
            {
                baseObjective = GetComponent<BaseObjective>();
            }

			return this;
        }

		public override bool CanCreate()
        {
            if(Game.currentGame == null)
            {
				// Outside a game, creation is allowed only when main-menu validation is enabled
				// and a challenge ID is configured.
				if(validateChallengeInMainMenu && !string.IsNullOrEmpty(optionalChallengeMapParameter.ChallengeID))
				{
					return true;
				}

				return false;
            }

			// The terra parameter is checked first, so if both optional parameters are active, the
			// challenge parameter is ignored.
			if(optionalTerraCounterParameter != null && optionalTerraCounterParameter.Active)
			{
				return optionalTerraCounterParameter.CanCreate();
			}

			if(optionalChallengeMapParameter != null && optionalChallengeMapParameter.Active)
			{
				return optionalChallengeMapParameter.CanCreate();
			}

            return base.CanCreate();
        }

        protected override int GetCurrentValue()
        {
			if(Game.currentGame == null)
            {
				if(validateChallengeInMainMenu && !string.IsNullOrEmpty(optionalChallengeMapParameter.ChallengeID))
				{
					PeriodicChallenge currentChallenge = GameManager.GetPeriodicChallengesData().GetPeriodicChallenge(optionalChallengeMapParameter.ChallengeID);

					int score = MetaProgression.GetData.PeriodicChallengeData.GetScore(optionalChallengeMapParameter.ChallengeID);
					// The stored score is turned into a ranking by the challenge itself.
					MapRanking currentRanking = currentChallenge.GetMapRanking(score);

					if(!reachedMedal && currentRanking >= mapRanking)
					{
						reachedMedal = true;

						// With LastValue 2, the first qualifying check sets Progress to 3. Later
						// checks fall through and set Progress back to LastValue.
						Progress = LastValue + 1;
						return Progress;
					}

					Progress = LastValue;
					return Progress;
				}

				Progress = 0;
				return Progress;
            }

            // Once the keep is above level 1, the value stays at LastValue.
            if (keepLevelOne && Game.currentGame.localPlayer.GetCurrentKeepLevel() > 1)
            {
                return LastValue;
            }

            // For Bronze, the raw highest medal value is returned instead of a one-step increment.
            if (mapRanking == MapRanking.Bronze)
            {
                return Game.currentGame.localPlayer.GetGameStats().highestMedalValue;
            }

            int current = Game.currentGame.localPlayer.GetGameStats().highestMedalValue;

            if (!reachedMedal && current >= (int)mapRanking)
            {
                reachedMedal = true;
                return LastValue + 1;
            }

            return LastValue;
        }

        public override List<LocaTag> GetLocaTags()
        {
            var locaTags = base.GetLocaTags();

            // Adds the medal name tag so localized text can show the required ranking.
            locaTags.Add(LocaTags.CreateLocaTagStyle(mapRanking.ToLocaId(), LocaTagType.MapMedal));

            return locaTags;
        }
    }
}
