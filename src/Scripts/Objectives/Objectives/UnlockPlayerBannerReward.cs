/*
 * Meta reward that unlocks a player banner: on completion it records the banner ID as newly
 * unlocked in the player profile. Tooltip, display text and image come from the profile's banner
 * config for the ID and category. A serialized flag, also settable at runtime, hides the reward.
 */
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Loca;
using TerraScape.PlayerProfile;
using TerraScape.Settings;
using UnityEngine;
using static TerraScape.Configs.PlayerConfig;

namespace TerraScape.Objectives
{
	public class UnlockPlayerBannerReward : ObjectiveReward, IGroupDescription
	{
		[SerializeField]
		PlayerBannerCategoryType categoryType;
		[SerializeField]
		string bannerID = string.Empty;
        [SerializeField]
        protected bool isHidden = false;
        public string BannerID { get { return bannerID; } set { bannerID = value; } }
		public PlayerBannerCategoryType CategoryType { get { return categoryType; }set { this.categoryType = value; } }
        public string GetGroup => "Meta Reward/";

        public override void OnComplete()
        {
            base.OnComplete();
            MetaProgression.GetPlayerProfileData().SetNewlyUnlockedBannerID(BannerID);

        }

        protected override string GetTooltipLocaID()
        {
			// Requires the ID and category to name an existing config. Only GetSprite tolerates an
			// empty ID or a missing config.
			return MetaProgression.GetPlayerProfileData().GetPlayerBannerConfig(this.BannerID, this.CategoryType).LocaID;
        }

        protected override string GetRewardDisplay()
        {
			// Localizes the same ID that the tooltip uses.
			return LocaDB.Get(MetaProgression.GetPlayerProfileData().GetPlayerBannerConfig(this.BannerID, this.CategoryType).LocaID, CurrentSettings.currentLanguage);
        }


        protected override Sprite GetSprite()
		{
			// An empty ID skips the config lookup and gives no sprite.
			if (string.IsNullOrEmpty(this.BannerID))
				return null;



			PlayerBannerConfig config = MetaProgression.GetPlayerProfileData().GetPlayerBannerConfig(this.BannerID, this.CategoryType);

			if (config == null)
				return null;

			return config.Image;
        }

        protected override bool GetIsHidden()
        {
            return isHidden;
        }

		public void SetIsHidden(bool state)
        {
			this.isHidden = state;
        }
    }
}
