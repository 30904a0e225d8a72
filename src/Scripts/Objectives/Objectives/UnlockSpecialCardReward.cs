/*
 * Meta reward naming one extra card type. It shows the card's image and localized name from the
 * extra card config, with the config's shared unlock ID as tooltip.
 */
namespace TerraScape.Objectives
{
	using TerraScape.Configs;
	using TerraScape.Loca;
	using TerraScape.Settings;
	using UnityEngine;

	public class UnlockSpecialCardReward : ObjectiveReward, IGroupDescription
	{
		[SerializeField]
		ExtraCardType extraCardType;

        public ExtraCardType ExtraCardType
        {
            get
            {
                return extraCardType;
            }

            set
            {
                this.extraCardType = value;
            }
        }

        public string GetGroup => "Meta Reward/";


        protected override Sprite GetSprite()
        {

			// Each getter looks up the config anew, which requires the card type to exist in it.
			return Configurations._configs.extraCards.GetExtraByType(extraCardType).Image;
        }

        protected override string GetRewardDisplay()
        {
            return LocaDB.Get(GetTextLocaID(), CurrentSettings.currentLanguage);
        }

        protected override string GetTextLocaID()
        {
            return Configurations._configs.extraCards.GetExtraByType(extraCardType).CardLoca;
        }


        protected override string GetTooltipLocaID()
        {
            return Configurations._configs.extraCards.UnlockCardTooltipLocaID;
        }
    }
}
