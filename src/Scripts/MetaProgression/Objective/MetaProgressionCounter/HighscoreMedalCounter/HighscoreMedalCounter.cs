/*
 * Counts highscore entries, both terra maps and challenge maps, whose ranking is at least the
 * configured medal, optionally narrowed by an active terra or challenge parameter. Initialize
 * caches the shared highscore data, subscribes to its new-medal event and seeds Progress. Each new
 * medal and each ReachedCounter call then recomputes Progress from scratch, so the value is a
 * fresh count rather than an accumulated total. ReachedValidation loads the highscore data itself,
 * so it does not depend on Initialize having run, and OnDestroy removes the event handler.
 */
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Loca;
using TerraScape.Utilities;
using UnityEngine;

namespace TerraScape.Objectives
{
    public class HighscoreMedalCounter : ObjectiveCounter
    {
        [SerializeField]
        private MapRanking mapRanking = MapRanking.Bronze;

        [SerializeField]
        private TerraCounterParamter optionalTerraCounterParameter = null;

        [SerializeField]
        private ChallengeMapCounterParameter optionalChallengeMapParameter = null;

        private HighscoreData highscore;

        public override ObjectiveCounter Initialize()
		{
			highscore = GameManager.highscores;

            // The handler is removed again in OnDestroy; without that, the shared highscore data
            // would keep calling into a destroyed counter.
            highscore.onAddNewMedal+= OnAddNewMedal;

            Progress = GetCurrentValue();

			return base.Initialize();
		}

        private void OnDestroy() 
        {
            if(highscore != null)
            {
                highscore.onAddNewMedal -= OnAddNewMedal;
            }    
        }

		public override bool CanCreate()
		{
			// Outside a running game the counter may be created. Inside one, an active terra
			// parameter takes precedence over an active challenge parameter, and only when neither
			// is active does the base rule decide.
			if (!Game.currentGame)
			{
				return true;
			}

            if(optionalTerraCounterParameter != null && optionalTerraCounterParameter.Active)
            {
                return optionalTerraCounterParameter.CanCreate();
            }

			if (optionalChallengeMapParameter != null && optionalChallengeMapParameter.Active)
            {
                return optionalChallengeMapParameter.CanCreate();
            }

			return base.CanCreate();
		}

		public override bool ReachedCounter()
		{
            Progress = GetCurrentValue();
			return Progress >= requiredAmount;
		}

        private void OnAddNewMedal()
        {
            Progress = GetCurrentValue();
        }

		protected override int GetCurrentValue()
		{
            // The terra filter wins over the challenge filter. With neither active, both full
            // lists are counted, e.g. 3 terra maps and 2 challenge maps at or above the medal give
            // 5.
            if(optionalTerraCounterParameter.Active)
            {
                return GetTerraCount(optionalTerraCounterParameter);
            }

            if(optionalChallengeMapParameter.Active)
            {
                return GetChallengeCount(optionalChallengeMapParameter);
            }

            return GetChallengeCount() + GetTerraCount();
		}

		/// <summary>
		/// Counts entries whose ranking is at or above mapRanking, using the full challenge list
		/// when no parameter is passed and the parameter's filtered list otherwise; the parameter
		/// name shadows the field.
		/// </summary>
		private int GetChallengeCount(ChallengeMapCounterParameter optionalChallengeMapParameter = null)
        {
            int progress = 0;

            if(optionalChallengeMapParameter == null)
            {
                for(int i = 0; i < highscore.challengeDatas.Count; ++i)
                {
                    if(highscore.challengeDatas[i].ranking >= mapRanking)
                    {
                        progress++;
                    }
                }
            }
            else
            {
                List<ChallengeEntryData> filteredChallengeDatas = optionalChallengeMapParameter.GetFilteredChallengeDatas(highscore.challengeDatas);
                
                for(int i = 0; i < filteredChallengeDatas.Count; ++i)
                {
                    if(filteredChallengeDatas[i].ranking >= mapRanking)
                    {
                        progress++;
                    }
                }
            }
            
            return progress;
        }

        /// <summary>
        /// Same threshold count for terra entries, with the filter taken from the terra parameter
        /// applied to highscoreDatas.
        /// </summary>
        private int GetTerraCount(TerraCounterParamter optionalTerraCounterParameter = null)
        {
            int progress = 0;

            if(optionalTerraCounterParameter == null)
            {
                for(int i = 0; i < highscore.highscoreDatas.Count; ++i)
                {
                    if(highscore.highscoreDatas[i].ranking >= mapRanking)
                    {
                        progress++;
                    }
                }
            }
            else
            {
                List<HighscoreEntryData> filteredChallengeDatas = optionalTerraCounterParameter.GetFilteredChallengeDatas(highscore.highscoreDatas);
                
                for(int i = 0; i < filteredChallengeDatas.Count; ++i)
                {
                    if(filteredChallengeDatas[i].ranking >= mapRanking)
                    {
                        progress++;
                    }
                }

            }
            
            return progress;
        }

        public override bool ReachedValidation()
        {
            // Reloads the data instead of relying on Initialize, and returns false when no
            // highscore data is available.
            highscore = GameManager.highscores;

            if (highscore == null)
            {
                return false;
            }

            int progress = GetCurrentValue();
            if (progress >= requiredAmount)
            {
                return true;
            }

            return false;
        }

        public override List<LocaTag> GetLocaTags()
        {
            var locaTags = base.GetLocaTags();

            // Adds the required medal as a styled tag for the objective text.
            locaTags.Add(LocaTags.CreateLocaTagStyle(mapRanking.ToLocaId(), LocaTagType.MapMedal));

            return locaTags;
        }
    }
}
