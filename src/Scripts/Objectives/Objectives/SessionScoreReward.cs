/*
 * Session reward that adds a fixed number of points to the current game on completion. One
 * localization ID serves as the tooltip, text ID and display label.
 */
namespace TerraScape.Objectives
{
	using TerraScape.Gameplay;
	using TerraScape.Loca;
	using TerraScape.Settings;
	using UnityEngine;

	public class SessionScoreReward : ObjectiveReward, IGroupDescription
	{
		[SerializeField]
		int amount = 100;
		/// <summary>
		/// Private and not serialized, so the value is always "ui_score".
		/// </summary>
		string scoreLocaID = "ui_score";


        public string GetGroup => "Session Reward/";


        void Awake()
        {
			IsPositive = true;
        }

        public override void OnComplete()
        {
            Game.currentGame.AddPoints(amount);
        }

        protected override string GetTooltipLocaID()
        {
            return scoreLocaID;
        }


        protected override string GetRewardDisplay()
        {
            string scoreText = LocaDB.Get(scoreLocaID, CurrentSettings.currentLanguage);
			
            // With the default amount, the text is "100", a space, then the localized score word.
            return amount.ToString() + " " + scoreText;
        }

        protected override string GetTextLocaID()
        {
			return scoreLocaID;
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
