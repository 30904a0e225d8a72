/*
 * Session reward that gives the current game a number of extra cards of one type on completion.
 * The card config is fetched by type on first use and cached; the tooltip, display text and image
 * come from it.
 */
namespace TerraScape.Objectives
{
	using TerraScape.Configs;
	using TerraScape.Gameplay;
	using TerraScape.Loca;
	using TerraScape.Settings;
	using UnityEngine;

	public class SessionSpecialCardReward : ObjectiveReward, IGroupDescription
	{
		[SerializeField]
		ExtraCardType extraCardType;
		[SerializeField]
		int amount = 1;
		

		ExtraCard extraCard;
		public ExtraCard ExtraCard {  get
			{
				// Cached after the first lookup, so a later change to the type does not refresh
				// it.
				if(extraCard == null)
					extraCard = Configurations._configs.extraCards.GetExtraByType(extraCardType);

				return extraCard;
			}
		}

		public string GetGroup => "Session Reward/";


        void Awake()
        {
            IsPositive = true;
        }

        public override void OnComplete()
        {
			Game.currentGame.AddExtra(extraCardType, amount);
        }

        protected override string GetTooltipLocaID()
        {
			return ExtraCard.CardLoca;
        }

        protected override string GetRewardDisplay()
        {
			// For amount 2, this produces "(2x " + the localized card name + ")".
			return "(" + amount.ToString()+"x " + LocaDB.Get(ExtraCard.CardLoca, CurrentSettings.currentLanguage) + ")";
        }

        protected override Sprite GetSprite()
        {
            return ExtraCard.Image;
        }

		protected override string GetAmount()
		{
			return amount.ToString();
		}

		public override void OnBeforeSerialize()
		{
		}
	}
}
