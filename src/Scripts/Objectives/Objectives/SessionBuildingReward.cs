/*
 * Session reward that adds a number of buildings of one type, optionally legendary, to the current
 * game on completion. Display data come from the building config, which is looked up by type on
 * first use and cached. The background color comes from the deck that this config names as the
 * building's main deck.
 */
namespace TerraScape.Objectives
{
	using TerraScape.Configs;
	using TerraScape.Gameplay;
	using UnityEngine;

	public class SessionBuildingReward : ObjectiveReward, IGroupDescription
	{
        [Header("Building Configuration")]
        [SerializeField]
        LegendaryBuildingType legendaryBuildingType;

        [SerializeField]
		BuildingType buildingType;
        [SerializeField]
        int amount = 1;


        Building building;

		/// <summary>
		/// Lookup is lazy and cached, so a later change to buildingType does not refresh the cached
		/// config.
		/// </summary>
		public Building Building {  get
			{
				if (building == null)
					building = Configurations._configs.buildings.GetBuildingByType(buildingType);

				return building;
			} 
		}
		public string GetGroup => "Session Reward/";


        /// <summary>
        /// The reward counts as positive once Unity has run Awake.
        /// </summary>
        void Awake()
        {
			IsPositive = true;
        }

        public override void OnComplete()
        {
            Game.currentGame.AddBuilding(buildingType, legendaryBuildingType, amount);
        }
 
        protected override string GetTooltipLocaID()
        {
            return Building.TooltipLoca;
        }

        protected override Sprite GetSprite()
        {
			return Building.Image; 
        }

		protected override string GetAmount()
		{
			return amount.ToString();
		}

		protected override Color? GetBackgroundColor()
        {
			var deck = Configurations._configs.decks.GetDeckByType(Building.MainBuildingInDeck);

			// A missing deck gives null, which means no background color.
			if (deck == null)
				return null;

			return deck.Color;
        }

        protected override bool GetIsHighlighted()
        {
            // Any legendary type other than None highlights the reward.
            return legendaryBuildingType != LegendaryBuildingType.None;

        }

		public override void OnBeforeSerialize()
		{
		}
	}
}
