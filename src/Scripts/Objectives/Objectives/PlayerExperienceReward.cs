/*
 * Meta reward that adds a fixed amount of experience for one theme to the player profile on
 * completion.
 */
using TerraScape.Gameplay;
using TerraScape.Loca;
using TerraScape.Settings;
using UnityEngine;
using static TerraScape.PlayerProfile.ThemeExperienceData;

namespace TerraScape.Objectives
{
	public class PlayerExperienceReward : ObjectiveReward, IGroupDescription
	{
		[SerializeField]
		int experience = 1;
        [SerializeField]
        PlayerProfile.ThemeType theme;


        public string GetGroup => "Meta Reward/";

		public override void Initialize(BaseObjective baseObjective)
		{
			base.Initialize(baseObjective);
		}

		protected override string GetRewardDisplay()
		{
			// With experience 1, the text is "1", a space, then the localized experience label
			// from the profile. The theme is not part of the text.
			return experience.ToString() + " " + LocaDB.Get(  MetaProgression.GetPlayerProfileData().GetExperienceLocaID(), CurrentSettings.currentLanguage);
		}


		public override void OnComplete()
        {
			MetaProgression.GetPlayerProfileData().AddThemeExperience(experience, theme);
        }

        protected override string GetAmount()
        {
			return experience.ToString();
        }
    }
}
