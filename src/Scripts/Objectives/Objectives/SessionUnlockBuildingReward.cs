/*
 * Session reward that unlocks one building type in the current game by raising the building's main
 * deck to the level that contains it. On completion it reads the deck's current level and the
 * building's unlock level from the deck config, and returns if that level is already reached. It
 * can optionally top up the score to the next deck threshold, then asks the game to unlock the
 * difference in levels. Display data and localization tags come from the cached building config
 * and its main deck.
 */
namespace TerraScape.Objectives
{
	using System.Collections.Generic;
	using TerraScape.Configs;
	using TerraScape.Gameplay;
	using TerraScape.Loca;
	using UnityEngine;

	public class SessionUnlockBuildingReward : ObjectiveReward, IDynamicLocaTags, IGroupDescription
	{
        [Header("Building Configuration")]
        [SerializeField]
        BuildingType buildingType;
        [SerializeField, Tooltip("Add missing score to unlock one draw which contains the unlocked building.")]
		bool addDrawIfNone;
        

		/// <summary>
		/// Filled on first use by the Building getter and then reused.
		/// </summary>
		Building building;

		public Building Building {  get
			{
				if (building == null)
					building = Configurations._configs.buildings.GetBuildingByType(buildingType);

				return building;
			} 
		}
		public string GetGroup => "Session Reward/";

		/// <summary>
		/// Serialized, so each asset can replace the default notification ID.
		/// </summary>
		[SerializeField]
		string tooltipLocaID = "ui_notification_newBuilding";

        public override void OnComplete()
        {
			// Without a running game there is nothing to unlock.
			if (Game.currentGame == null)
				return;

			Building buildingObject = GetBuilding();
			Deck deck = GetDeck(buildingObject.MainBuildingInDeck);
			DeckLevel currentDeckLevel = GetDeckLevel(deck.DeckType);

			// The unlock level depends on the loaded game-speed points multiplier, so the same
			// building can need different levels.
			int unlockedLevel = deck.GetDeckUnlockLevelOfBuilding(this.buildingType, GameData.loadedData.gameSpeedPointsMultiplier);
			int currentLevel = currentDeckLevel.level;

			// building already unlocked
			if (currentLevel >= unlockedLevel)
				return;

			// add needed missing progress if flag is on
			if (addDrawIfNone && !Game.currentGame.localPlayer.HasSelectableDecks())
			{
				// The current score is read before the top-up, which makes the added points
				// exactly the shortfall.
				int currentPoints = Game.currentGame.localPlayer.GetCurrentPoints();
				int requireThreshold = Game.currentGame.localPlayer.GetCurrentDeckThreshhold();

				// Example: 300 points against a threshold of 500 adds 200.
				Game.currentGame.AddPoints(requireThreshold - currentPoints);
			}


			// Example: current level 1 and unlock level 3 unlock 2 levels.
			Game.currentGame.UnlockBuilding(buildingObject, deck, unlockedLevel - currentLevel); 
        }


		DeckLevel GetDeckLevel(DeckType deckType)
		{
			return Game.currentGame.localPlayer.GetCurrentDeckDeckLevel(deckType);
		}

		Deck GetDeck(DeckType deckType)
		{
			return Configurations._configs.decks.GetDeckByType(deckType);
        }
		

		Building GetBuilding()
		{
			return Building;
        }

        protected override string GetTooltipLocaID()
        {
			return tooltipLocaID;
        }

        protected override Sprite GetSprite()
        {
			return Building.Image; 
        }

        protected override Sprite GetSpriteVariant()
        {
            return GetDeck(Building.MainBuildingInDeck).Image;
        }

        protected override Color? GetBackgroundColor()
        {
            return GetDeck(Building.MainBuildingInDeck).Color;
        }
        /// <summary>
        /// Returns two tags in fixed order, the building style first and the deck style second.
        /// </summary>
        public virtual List<LocaTag> GetLocaTags()
		{
			var tags = new List<LocaTag>();

			tags.Add(LocaTags.CreateLocaTagStyle(Building.BuildingLoca,LocaTagType.CardBuilding));
			tags.Add(LocaTags.CreateLocaTagStyle(GetDeck(Building.MainBuildingInDeck).DeckLoca, LocaTagType.CardDeck));

			return tags;
		}

        public override void OnBeforeSerialize()
        {
        }
    }
}
