/*
 * Keeps the card row of the build panel in step with game state: building and extra cards are
 * added, stacked, counted down and cleared, and each change creates or destroys an instantiated
 * button and updates the two lists that pair it with its stack. Display order is the buttons'
 * sibling order in the container, which the two sort methods rewrite from the configured deck and
 * building order. Gamepad cycling and first selection also go through that sibling order,
 * remembering the last index and stepping it by one. The input handlers are bound in OnStateEnter
 * and unbound in OnstateExit.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TerraScape.Configs;
using TerraScape.Gameplay;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Serialization;
using UnityEngine.UI;

#endregion

namespace TerraScape.UI {
	public class BuildingsPanel : Panel, IUiPanelState {
		[SerializeField] private BuildingCardButton defaultBuildingButton;

		[SerializeField] private BuildingCardButton legendaryBuildingButton;
		[SerializeField] private ExtraCardButton defaultExtraCardButtonButton;
		[SerializeField] [FormerlySerializedAs("buildingsContainer")] private RectTransform cardsContainer;
		[SerializeField] private RectTransform buildingsDummyContainer;
		[SerializeField] private DOTweenAnimation hideOnGameOverAnimation;
		[SerializeField] CanvasGroup cardsCanvasGroup;

		/// <summary>
		/// Records which building buttons exist, in creation order rather than display order; a
		/// building and each of its legendary variants are separate entries.
		/// </summary>
		private List<BulidingPanelButton> buildingCardButtons = new List<BulidingPanelButton>();
		private List<ExtraCardPanelButton> extraCardButtons = new List<ExtraCardPanelButton>();

		/// <summary>
		/// Last button chosen through the select methods; cleared on deselect and by either Clear
		/// method.
		/// </summary>
		private CardButton currentCardButton;

		/// <summary>
		/// Set only by HideOnGameOver and never cleared here; once true, cycling does nothing and
		/// selection is held on firstSelected.
		/// </summary>
		private bool isHidden;
		/// <summary>
		/// Swaps the meaning of next and previous when the radial layout is drawn inverted.
		/// </summary>
		private bool invertedLayout;

		[SerializeField] InputActionReference previousCardAction;
		[SerializeField] InputActionReference nextCardAction;

		/// <summary>
		/// Sibling index of the card last chosen by cycling; it may point past the end after
		/// removals, which the index lookups tolerate.
		/// </summary>
		int cardSelectionIndex;
		CardCycling cardCycling = new CardCycling();

		public List<BulidingPanelButton> BuildingCardButtons => buildingCardButtons;
		public List<ExtraCardPanelButton> ExtraCardButtons => extraCardButtons;

		/// <summary>
		/// Reads the layout direction once; without a RadialLayout on the container the layout
		/// counts as not inverted.
		/// </summary>
		public override void Start() {
			base.Start();
			RadialLayout radialLayout = cardsContainer.GetComponent<RadialLayout>();
			if (radialLayout != null) {
				invertedLayout = radialLayout.Inverted;
			}
		}

		/// <summary>
		/// Works on the panel's own CanvasGroup, unlike SetCardsInteractable, which uses the cards'
		/// group; without a CanvasGroup nothing changes.
		/// </summary>
		public void SetInteractable(bool interactible) {
			var canvasGroup = GetComponent<CanvasGroup>();
			if (canvasGroup != null) {
				canvasGroup.interactable = interactible;
			}
		}

		/// <summary>
		/// The isHidden flag is what stops cycling and pins selection; disabling the card group
		/// only blocks the cards' interaction.
		/// </summary>
		public void HideOnGameOver() {
			isHidden = true;
			SetCardsInteractable(false);
			hideOnGameOverAnimation.DOPlay();
		}

		public void SetCardsInteractable(bool interactable) {
			cardsCanvasGroup.interactable = interactable;
		}

		/// <summary>
		/// A null list adds nothing. A card is flagged as newly unlocked when the whole deck is new
		/// or its building type is in the given list; the flag only affects buttons created here,
		/// not stacks merged into existing ones.
		/// </summary>
		public void AddDeckBuildings(List<BuildingStack> deckBuildings, bool isNewlyUnlockedDeck = false, List<BuildingType> newlyUnlockedBuildingsInDeck = null) {
			if (deckBuildings != null) {
				foreach (BuildingStack deckBuilding in deckBuildings) {
					bool newlyUnlocked = isNewlyUnlockedDeck || (newlyUnlockedBuildingsInDeck != null && newlyUnlockedBuildingsInDeck.Contains(deckBuilding.buildingType));
					AddDeckBuilding(deckBuilding, newlyUnlocked);
				}
			}
		}

		public void AddDeckBuilding(BuildingStack building, bool newlyUnlocked = false) {
			int index = -1;

			for (int i = 0; i < buildingCardButtons.Count; i++) {
				// Match on both building type and legendary type, so a base building and its
				// legendary form never merge into one button.
				if (buildingCardButtons[i].deckBuilding.buildingType == building.buildingType && buildingCardButtons[i].deckBuilding.legendaryBuildingType == building.legendaryBuildingType) {
					index = i;
					break;
				}
			}

			if (index > -1) {
				// Merges the count into the existing button; when AddCount returns true the button
				// is destroyed and its entry dropped, so a later stack of the same type creates a
				// fresh button.
				bool isMaxCount = buildingCardButtons[index].button.AddCount(building.count);

				if (isMaxCount) {
					Destroy(buildingCardButtons[index].button.gameObject);
					buildingCardButtons.RemoveAt(index);
				}
			}
			else {
				CreateBuildingButton(building, newlyUnlocked);
			}
		}

		public void AddExtraCards(CardStack extraCard) {
			int index = -1;

			for (int i = 0; i < extraCardButtons.Count; i++) {
				if (extraCardButtons[i].cardType == extraCard.cardType) {
					index = i;
					break;
				}
			}

			if (index > -1) {
				// Same merge rule as for buildings, keyed by extra card type only.
				bool isMaxCount = extraCardButtons[index].button.AddCount(extraCard.count);

				if (isMaxCount) {
					Destroy(extraCardButtons[index].button.gameObject);
					extraCardButtons.RemoveAt(index);
				}
			}
			else {
				CreateExtraCardButton(extraCard);
			}
		}

		/// <summary>
		/// Replaces every building button with one per stack, none flagged as newly unlocked;
		/// stacks of the same type are not merged here.
		/// </summary>
		public void SetCurrentSelectableBuildings(List<BuildingStack> buildings) {
			ClearBuildings();
			foreach (BuildingStack building in buildings) {
				CreateBuildingButton(building);
			}
		}

		private BuildingCardButton CreateBuildingButton(BuildingStack buildingStack, bool newlyUnlocked = false) {
			BuildingCardButton cardButton;
			// Legendary stacks use the legendary prefab when one is assigned and fall back to the
			// default prefab otherwise.
			if (buildingStack.legendaryBuildingType != LegendaryBuildingType.None && legendaryBuildingButton != null) {
				cardButton = Instantiate(legendaryBuildingButton, cardsContainer);
			}
			else {
				cardButton = Instantiate(defaultBuildingButton, cardsContainer);
			}

			cardButton.Intialize(buildingStack, cardsContainer);

			cardButton.HighlightNewUnlock(newlyUnlocked);

			buildingCardButtons.Add(new BulidingPanelButton(buildingStack, cardButton));

			//set drag and drop dummy container reference
			Draggable draggable = cardButton.GetComponent<Draggable>();
			if (draggable != null) {
				draggable.Intialize(buildingsDummyContainer);
			}

			return cardButton;
		}

		public void SetCurrentSelectableExtraCards(List<CardStack> extraCards) {
			ClearExtraCards();
			foreach (CardStack extraCard in extraCards) {
				CreateExtraCardButton(extraCard);
			}
		}

		private ExtraCardButton CreateExtraCardButton(CardStack extraCardStack) {
			ExtraCardButton cardButton = Instantiate(defaultExtraCardButtonButton, cardsContainer);
			cardButton.Intialize(extraCardStack, cardsContainer);

			extraCardButtons.Add(new ExtraCardPanelButton(extraCardStack, cardButton));

			//set drag and drop dummy container reference
			Draggable draggable = cardButton.GetComponent<Draggable>();
			if (draggable != null) {
				draggable.Intialize(buildingsDummyContainer);
			}

			return cardButton;
		}
		
		/// <summary>
		/// Counts down only the first button matching both types and returns ReduceCount's result;
		/// when it is true the button goes away, and when no button matches the result is false.
		/// </summary>
		public bool ReduceBuildingCount(BuildingType type, LegendaryBuildingType legendaryType, int count = 1, bool useDisappearVFX = false) {
			bool result = false;
			
			int index = -1;

			for (int i = 0; i < buildingCardButtons.Count; i++) {
				if (buildingCardButtons[i].deckBuilding.buildingType == type && buildingCardButtons[i].deckBuilding.legendaryBuildingType == legendaryType) {
					result = buildingCardButtons[i].button.ReduceCount(count);

					if (!result) {
						break;
					}
					else {
						index = i;
						break;
					}
				}
			}

			// The entry leaves the list right away in both branches, so lookups, sorting and
			// cycling ignore the button while its effect still plays.
			if (index > -1) {
				if (useDisappearVFX) {
					// save button for callback to remove correct button
					// in case the player changed the button during their vfx or some bug, prevents popping in and out when selection changes
					var buildingButton = buildingCardButtons[index];
					// The null check covers a button already destroyed before the effect ends, for
					// example by ClearBuildings.
					buildingButton.button.PlayDisappearVFX(() => {
						if (buildingButton.button != null && buildingButton.button.gameObject != null) {
							Destroy(buildingButton.button.gameObject);
						}
					});
				}
				else {
					Destroy(buildingCardButtons[index].button.gameObject);
				}
				
				buildingCardButtons.RemoveAt(index);
			}

			return result;
		}
		
		/// <summary>
		/// Extra card counterpart of ReduceBuildingCount, matching on card type alone with the same
		/// removal and return rules.
		/// </summary>
		public bool ReduceExtraCardCount(ExtraCardType type, int count = 1, bool useDisappearVFX = false) {
			bool result = false;
			
			int index = -1;

			for (int i = 0; i < extraCardButtons.Count; i++) {
				if (extraCardButtons[i].cardType == type) {
					result = extraCardButtons[i].button.ReduceCount(count);

					if (!result) {
						break;
					}
					else {
						index = i;
						break;
					}
				}
			}

			if (index > -1) {
				if (useDisappearVFX) {
					// save button for callback to remove correct button
					// in case the player changed the button during their vfx or some bug, prevents popping in and out when selection changes
					var extraButton = extraCardButtons[index];
					
					extraButton.button.PlayDisappearVFX(() => {
						// Unity's implicit bool on gameObject does the same check as a null
						// comparison.
						if (extraButton.button != null && extraButton.button.gameObject) {
							Destroy(extraButton.button.gameObject);
						}
					});
				}
				else {
					Destroy(extraCardButtons[index].button.gameObject);
				}

				extraCardButtons.RemoveAt(index);
			}

			return result;
		}

		/// <summary>
		/// Only the reference held here is deselected; other buttons keep whatever selection state
		/// they have.
		/// </summary>
		public void DeselectCurrentButtonCard() {
			if (currentCardButton != null) {
				currentCardButton.SetSelected(false);
				currentCardButton = null;
			}
		}
		
		/// <summary>
		/// Matches building type alone, so it returns whichever entry of that type was created
		/// first, base or legendary.
		/// </summary>
		public CardButton GetBuildingButtonCardByType(BuildingType type) {
			for (int i = 0; i < buildingCardButtons.Count; i++) {
				if (buildingCardButtons[i].deckBuilding.buildingType == type) {
					return buildingCardButtons[i].button;
				}
			}

			return null;
		}

		public CardButton GetExtraButtonCardByType(ExtraCardType type) {
			for (int i = 0; i < extraCardButtons.Count; i++) {
				if (extraCardButtons[i].cardType == type) {
					return extraCardButtons[i].button;
				}
			}
			return null;
		}

		/// <summary>
		/// The previous selection is always dropped first. With selected false the matching button
		/// is deselected and no current button remains.
		/// </summary>
		public void SelectBuildingButtonCardByType(BuildingType type, LegendaryBuildingType legendaryBuildingType, bool selected = true) {
			DeselectCurrentButtonCard();

			for (int i = 0; i < buildingCardButtons.Count; i++) {
				if (buildingCardButtons[i].deckBuilding.buildingType == type && buildingCardButtons[i].deckBuilding.legendaryBuildingType == legendaryBuildingType) {
					buildingCardButtons[i].button.SetSelected(selected);
					
					if (!selected) {
						break;
					}
					else {
						currentCardButton = buildingCardButtons[i].button;
						break;
					}
				}
			}
		}

		public void SelectExtraButtonCardByType(ExtraCardType type, bool selected = true) {
			DeselectCurrentButtonCard();

			for (int i = 0; i < extraCardButtons.Count; i++) {
				if (extraCardButtons[i].cardType == type) {
					extraCardButtons[i].button.SetSelected(selected);
					
					if (!selected) {
						break;
					}
					else {
						currentCardButton = extraCardButtons[i].button;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Each stack goes through the merge rules of the single-stack overload.
		/// </summary>
		public void AddExtraCards(List<CardStack> extraCards) {
			foreach (CardStack extraCard in extraCards) {
				AddExtraCards(extraCard);
			}
		}

		/// <summary>
		/// Also forgets the current button even when it is an extra card; the buttons are
		/// destroyed, not deselected.
		/// </summary>
		public void ClearBuildings() {
			foreach (BulidingPanelButton buildingCardButton in buildingCardButtons) {
				Destroy(buildingCardButton.button.gameObject);
			}
			buildingCardButtons.Clear();
			currentCardButton = null;
		}

		/// <summary>
		/// Mirror of ClearBuildings for extra cards, with the same reset of the current button.
		/// </summary>
		public void ClearExtraCards() {
			foreach (ExtraCardPanelButton extraCardButton in extraCardButtons) {
				Destroy(extraCardButton.button.gameObject);
			}
			extraCardButtons.Clear();
			currentCardButton = null;
		}

		/// <summary>
		/// Finds a button by its position among the container's children rather than by list
		/// position. Example: with three buildings and two extras, index 5 returns null at once,
		/// while index 3 returns whichever listed button is the fourth child.
		/// </summary>
		public CardButton GetCardButtonBySortedIndex(int index) {
			//prevent error caused when buildings are being removed from the panel, while the selection (index) is not being updated (until the removal animations fully completed)
			if (index < buildingCardButtons.Count + extraCardButtons.Count) {
				//search within building buttons
				for (int i = 0; i < buildingCardButtons.Count; i++) {
					if (buildingCardButtons[i].button.transform.GetSiblingIndex() == index) {
						return buildingCardButtons[i].button;
					}
				}

				//search within extra buttons
				for (int i = 0; i < extraCardButtons.Count; i++) {
					if (extraCardButtons[i].button.transform.GetSiblingIndex() == index) {
						return extraCardButtons[i].button;
					}
				}
			}
			return null;
		}
		
		/// <summary>
		/// Rewrites display order: the base Keep first, then for each configured deck every
		/// non-Keep building followed by its legendary variants, then buildings from
		/// GetAllBuildingsExceptKeepWithoutDeck in the same pattern, then extra cards in the order
		/// GetAllExtrasExceptBuildings returns. Buildings without a button are skipped, so
		/// positions stay contiguous.
		/// </summary>
		public void SortCards() {
			//keep in mind the keep building has type none in legendary form
			List<int> dayOneOrderBuildings = new List<int>();
			
			//day 1 cards
			for (int i = 0; i < buildingCardButtons.Count; i++) {
				if (buildingCardButtons[i].deckBuilding.buildingType == BuildingType.Keep && buildingCardButtons[i].deckBuilding.legendaryBuildingType == LegendaryBuildingType.None) {
					dayOneOrderBuildings.Add(i);
					break;
				}
			}

			//Deck buildings
			List<Deck> decks = Configurations._configs.decks.GetAllDecks();
			for (int i = 0; i < decks.Count; i++) {
				for (int j = 0; j < decks[i].DeckBuildings.Count; j++) {
					if (decks[i].DeckBuildings[j].buildingType != BuildingType.Keep) {
						Building building = Configurations._configs.buildings.GetBuildingByType(decks[i].DeckBuildings[j].buildingType);

						for (int k = 0; k < buildingCardButtons.Count; k++) {
							if (buildingCardButtons[k].deckBuilding.buildingType == building.BuildingType && buildingCardButtons[k].deckBuilding.legendaryBuildingType == LegendaryBuildingType.None) {
								dayOneOrderBuildings.Add(k);
								break;
							}
						}

						// Legendary variants come right after their base building, in the order of
						// the building's LegendaryBuildings list.
						for (int k = 0; k < building.LegendaryBuildings.Count; k++) {
							for (int l = 0; l < buildingCardButtons.Count; l++) {
								if (buildingCardButtons[l].deckBuilding.buildingType == building.BuildingType && buildingCardButtons[l].deckBuilding.legendaryBuildingType == building.LegendaryBuildings[k].LegendaryBuildingType) {
									dayOneOrderBuildings.Add(l);
									break;
								}
							}
						}
					}
				}
			}

			//Gem buildings
			List<Building> gemBuildings = Configurations._configs.buildings.GetAllBuildingsExceptKeepWithoutDeck();
			for (int i = 0; i < gemBuildings.Count; i++) {
				for (int k = 0; k < buildingCardButtons.Count; k++) {
					if (buildingCardButtons[k].deckBuilding.buildingType == gemBuildings[i].BuildingType && buildingCardButtons[k].deckBuilding.legendaryBuildingType == LegendaryBuildingType.None) {
						dayOneOrderBuildings.Add(k);
						break;
					}
				}

				for (int k = 0; k < gemBuildings[i].LegendaryBuildings.Count; k++) {
					for (int l = 0; l < buildingCardButtons.Count; l++) {
						if (buildingCardButtons[l].deckBuilding.buildingType == gemBuildings[i].BuildingType && buildingCardButtons[l].deckBuilding.legendaryBuildingType == gemBuildings[i].LegendaryBuildings[k].LegendaryBuildingType) {
							dayOneOrderBuildings.Add(l);
							break;
						}
					}
				}
			}
			
			//Extra cards
			List<ExtraCard> extraCards = Configurations._configs.extraCards.GetAllExtrasExceptBuildings();
			// Holds indexes into extraCardButtons in configured order; cards with no button are
			// simply absent.
			List<int> extraOrder = new List<int>();
			for (int i = 0; i < extraCards.Count; i++) {
				for (int j = 0; j < extraCardButtons.Count; j++) {
					if (extraCardButtons[j].cardType == extraCards[i].CardType) {
						extraOrder.Add(j);
						break;
					}
				}
			}

			//set order
			for (int i = 0; i < dayOneOrderBuildings.Count; i++) {
				int buildingIndex = dayOneOrderBuildings[i];

				// Order is applied through each card's Draggable; a card without one keeps its
				// current sibling position.
				Draggable draggableBuilding = buildingCardButtons[buildingIndex].button.gameObject.GetComponent<Draggable>();
				if (draggableBuilding != null) {
					draggableBuilding.SetSiblingIndex(i);
				}
			}

			for (int i = 0; i < extraOrder.Count; i++) {
				int extraCardIndex = extraOrder[i];

				Draggable draggableExtra = extraCardButtons[extraCardIndex].button.gameObject.GetComponent<Draggable>();
				if (draggableExtra != null) {
					// Extras are placed after all ordered buildings. Example: with four ordered
					// buildings, the second extra card goes to sibling index 4 + 1 = 5.
					draggableExtra.SetSiblingIndex(dayOneOrderBuildings.Count + i);
				}
			}
		}
		
		/// <summary>
		/// Same placement as SortCards, except that deck and gem buildings are merged and ordered
		/// by ascending BuildingValue before legendary variants are attached to each.
		/// </summary>
		public void SortCardsWithBuildingValues() {
			//keep in mind the keep building has type none in legendary form
			List<int> dayOneOrderBuildings = new List<int>();
			
			//day 1 cards
			for (int i = 0; i < buildingCardButtons.Count; i++) {
				if (buildingCardButtons[i].deckBuilding.buildingType == BuildingType.Keep && buildingCardButtons[i].deckBuilding.legendaryBuildingType == LegendaryBuildingType.None) {
					dayOneOrderBuildings.Add(i);
					break;
				}
			}

			//Get Deck buildings
			List<Building> sortedPlayerBuildings = new List<Building>();
			List<Deck> decks = Configurations._configs.decks.GetAllDecks();
			for (int i = 0; i < decks.Count; i++) {
				for (int j = 0; j < decks[i].DeckBuildings.Count; j++) {
					if (decks[i].DeckBuildings[j].buildingType != BuildingType.Keep) {
						Building building = Configurations._configs.buildings.GetBuildingByType(decks[i].DeckBuildings[j].buildingType);
						sortedPlayerBuildings.Add(building);
					}
				}
			}
			
			//Get Gem Buildings
			List<Building> gemBuildings = Configurations._configs.buildings.GetAllBuildingsExceptKeepWithoutDeck();
			for (int i = 0; i < gemBuildings.Count; i++) {
				Building building = Configurations._configs.buildings.GetBuildingByType(gemBuildings[i].BuildingType);
				sortedPlayerBuildings.Add(building);
			}
			
			// OrderBy is stable, so buildings with equal values keep the deck-then-gem order
			// gathered above. Example: values 3, 1, 3 for A, B, C give B, A, C.
			sortedPlayerBuildings = sortedPlayerBuildings.OrderBy(x => x.BuildingValue).ToList();
			
			for (int i = 0; i < sortedPlayerBuildings.Count; i++) {
				for (int k = 0; k < buildingCardButtons.Count; k++) {
					if (buildingCardButtons[k].deckBuilding.buildingType == sortedPlayerBuildings[i].BuildingType && buildingCardButtons[k].deckBuilding.legendaryBuildingType == LegendaryBuildingType.None) {
						dayOneOrderBuildings.Add(k);
						break;
					}
				}

				for (int k = 0; k < sortedPlayerBuildings[i].LegendaryBuildings.Count; k++) {
					for (int l = 0; l < buildingCardButtons.Count; l++) {
						if (buildingCardButtons[l].deckBuilding.buildingType == sortedPlayerBuildings[i].BuildingType && buildingCardButtons[l].deckBuilding.legendaryBuildingType == sortedPlayerBuildings[i].LegendaryBuildings[k].LegendaryBuildingType) {
							dayOneOrderBuildings.Add(l);
							break;
						}
					}
				}
			}

			//Extra cards
			List<ExtraCard> extraCards = Configurations._configs.extraCards.GetAllExtrasExceptBuildings();
			List<int> extraOrder = new List<int>();
			for (int i = 0; i < extraCards.Count; i++) {
				for (int j = 0; j < extraCardButtons.Count; j++) {
					if (extraCardButtons[j].cardType == extraCards[i].CardType) {
						extraOrder.Add(j);
						break;
					}
				}
			}

			//set order
			for (int i = 0; i < dayOneOrderBuildings.Count; i++) {
				int buildingIndex = dayOneOrderBuildings[i];

				Draggable draggableBuilding = buildingCardButtons[buildingIndex].button.gameObject.GetComponent<Draggable>();
				if (draggableBuilding != null) {
					draggableBuilding.SetSiblingIndex(i);
				}
			}

			for (int i = 0; i < extraOrder.Count; i++) {
				int extraCardIndex = extraOrder[i];

				Draggable draggableExtra = extraCardButtons[extraCardIndex].button.gameObject.GetComponent<Draggable>();
				if (draggableExtra != null) {
					draggableExtra.SetSiblingIndex(dayOneOrderBuildings.Count + i);
				}
			}
		}

		public bool HasCards() {
			return buildingCardButtons.Count + extraCardButtons.Count > 0;
		}
		
		// Inputs
		
		public void OnStateEnter() {
			// Binds the previous and next actions to the cycling handlers until OnstateExit
			// unbinds them.
			cardCycling.OnEnable(previousCardAction, PreviousCardAction, nextCardAction, NextCardAction);
		}

		public void OnStateUpdate() {
			// With keyboard input none of the per-frame cycling or selection correction runs.
			if (Gameplay.PlayerInput.IsKeyboard) {
				return;
			}

			cardCycling.OnUpdate();

			// hidden cards can not be selected, fall back to the panel's first selection
			if (isHidden && SelectionManager.Selection != firstSelected) {
				// Returns early so the gamepad jump into the cards below cannot override the
				// fallback.
				SelectionManager.Selection = firstSelected;
				return;
			}

			// When gamepad focus sits on the panel's default object and cards exist, focus moves
			// to the remembered card or the first one.
			if (SelectionManager.Mode == SelectionMode.Gamepad && SelectionManager.Selection == firstSelected && HasCards()) {
				SelectionManager.Selection = GetFirstSelection();
			}
		}

		public void OnstateExit() {
			cardCycling.OnDisable();
			// Clears the global selection so nothing stays focused after the panel's state ends.
			SelectionManager.Selection = null;
		}
		
		void NextCardAction(InputAction.CallbackContext obj) {
			if (isHidden) {
				return;
			}

			// If the remembered card exists but lost focus, the first press only reselects it.
			// Example: with index 2 focused, the next index is 3 on a normal layout and 1 on an
			// inverted one.
			int index = Reselect() ? cardSelectionIndex : cardSelectionIndex + GetNextIndexAddition();

			SetCardButton(index);
		}
		
		void PreviousCardAction(InputAction.CallbackContext obj) {
			if (isHidden) {
				return;
			}

			int index = Reselect() ? cardSelectionIndex : cardSelectionIndex + GetPreviousIndexAddition();

			SetCardButton(index);
		}

		int GetNextIndexAddition() {
			if (!invertedLayout) {
				return 1;
			}
			
			return -1;
		}
		
		int GetPreviousIndexAddition() {
			if (!invertedLayout) {
				return -1;
			}
			
			return 1;
		}

		/// <summary>
		/// True only when a card still sits at the remembered index and something else holds the
		/// selection; a missing card leads to a normal step instead.
		/// </summary>
		bool Reselect() {
			CardButton cardButton = GetCardButtonBySortedIndex(cardSelectionIndex);
			if (cardButton != null && SelectionManager.Selection != cardButton.gameObject) {
				return true;
			}

			return false;
		}
		
		/// <summary>
		/// An index below zero or past the last card changes nothing, so cycling stops at either
		/// end instead of wrapping; cardSelectionIndex is only updated on success.
		/// </summary>
		CardButton SetCardButton(int index) {
			if (index >= 0) {
				CardButton cardButton = GetCardButtonBySortedIndex(index);
				if (cardButton != null) {
					cardSelectionIndex = index;
					SelectionManager.Selection = cardButton.gameObject;
					return cardButton;
				}
			}
			return null;
		}

		/// <summary>
		/// Falls back to the panel's firstSelected when hidden or when neither the remembered index
		/// nor index 0 has a card.
		/// </summary>
		public override GameObject GetFirstSelection() {
			//only if cards are active can we select them
			if (!isHidden) {
				//search starting at first known position
				CardButton button = GetCardButtonBySortedIndex(cardSelectionIndex);
				//if null or does not exist being out of bounds set to 0 index
				if (button == null) {
					cardSelectionIndex = 0;
					//search starting at first known position, but with proper index now
					button = GetCardButtonBySortedIndex(cardSelectionIndex);
				}

				//select found button if not null
				if (button != null) {
					return button.gameObject;
				}
			}

			return firstSelected;
		}
	}
}
