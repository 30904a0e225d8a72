/*
 * Pairs a card stack shown in the build panel with its button, so the panel can find a button by
 * building or extra card type.
 */
using System;
using TerraScape.Configs;

namespace TerraScape.UI {
	[Serializable]
	public struct BulidingPanelButton {
		public BuildingStack deckBuilding;
		public BuildingCardButton button;

		public BulidingPanelButton(BuildingStack deckBuilding, BuildingCardButton button) {
			this.deckBuilding = deckBuilding;
			this.button = button;
		}
	}
	
	[Serializable]
	public struct ExtraCardPanelButton {
		public ExtraCardType cardType;
		public ExtraCardButton button;

		/// <summary>
		/// Only the card type is kept from the stack.
		/// </summary>
		public ExtraCardPanelButton(CardStack card, ExtraCardButton button) {
			cardType = card.cardType;
			this.button = button;
		}
	}
}
