/*
 * Card button that shows one building stack from a deck. SetDeckBuilding looks up the building
 * config for the stack's type and fills the shared card fields through the base SetData. It then
 * sets the quality stars or frames, the legendary frame, and the background and deck visuals. The
 * building and legendary type it stores are later passed by SelectCard, Recyle and ShowInfo to the
 * current game and the card info panels. OnBuildingChanged fires after each load that finds a
 * building.
 */
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Loca;
using TerraScape.Utilities;
using MyBox;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.UI
{
    public class BuildingCardButton : CardButton
    {
        /// <summary>
        /// When false, colour changes reach only deckBackground, and backgroundImage keeps whatever
        /// colour it had.
        /// </summary>
        [SerializeField] private bool tintBackgroundImage = true;
        /// <summary>
        /// True lights stars cumulatively up to the building's value; false shows only the one
        /// frame matching the value, and none for legendary buildings.
        /// </summary>
        [SerializeField] private bool showQualityStarsInsteadOfFrame = true;

        [SerializeField] private List<QualityElement> qualityFrames = new();

        [SerializeField] private List<QualityElement> qualityStars = new();

        [SerializeField] 
        private Image backgroundImage;
        [SerializeField] 
        private GameObject deckContainer;
        [SerializeField] 
        private TMPLocalization deckName;
        [SerializeField]
        private Image deckBackground;
        [SerializeField] 
        private Image deckImage;
        
        [SerializeField]
        private GameObject legendaryFrame;
        [SerializeField]
        private Image legendaryFrameImage;
        
        /// <summary>
        /// Gamepad hover uses the floating panel when this is true; otherwise ShowInfo falls back
        /// to the static panel setting below.
        /// </summary>
        [Header("Gamepad Hover Behaviour")]
        [SerializeField] 
        private bool showDynamicCardInfoOnGamepadHoverEmulation = false;
        /// <summary>
        /// Only read by ShowInfo for gamepad hover while the dynamic option is off; mouse hover
        /// never uses it.
        /// </summary>
        [ConditionalField("showDynamicCardInfoOnGamepadHoverEmulation", true)]
        [SerializeField] 
        private bool showStaticCardInfoOnGamepadHoverEmulation = true;

        /// <summary>
        /// Null until SetDeckBuilding finds a config. SelectCard, TryActivateRecycleButton and
        /// Recyle dereference it, so they need a card that has been loaded.
        /// </summary>
        Building building;
        LegendaryBuildingType legendaryBuildingType;

        public Building Building => building;
        public LegendaryBuildingType LegendaryBuildingType => legendaryBuildingType; 
        
        public event System.Action<Building> OnBuildingChanged;

        public void Intialize(BuildingStack deckBuilding, RectTransform buildingsContainer)
        {
            // The count of one set here is replaced inside SetDeckBuilding by the stack's count or
            // infinity. If no building config is found, the card keeps a count of one.
            SetCount(1);
            onIncreaseCardCount?.Invoke();
            SetDeckBuilding(deckBuilding);
        }

        public void SetDeckBuilding(BuildingStack buildingStack, Color? customColor = null)
        {
            // Both fields are overwritten even when this lookup returns null. In that case every
            // later step is skipped, the card keeps its previous visuals, and OnBuildingChanged
            // does not fire.
            building = Configurations._configs.buildings.GetBuildingByType(buildingStack.buildingType);
            legendaryBuildingType = buildingStack.legendaryBuildingType;
            bool isLegendaryBuilding = legendaryBuildingType != LegendaryBuildingType.None;
            if (building != null)
            {
                // Buildings without their own image fall back to the decks config's default image.
                Sprite image = building.Image != null ? building.Image : Configurations._configs.decks.DefaultImage;
                string locaId = building.BuildingLoca;
                // Keep buildings keep the "-" text. They also pass false for the recycle tooltip
                // tags, so the points label is left alone and the recycle tooltip id becomes the
                // dash itself.
                string recycleText = "-";
                if (building.BuildingType != BuildingType.Keep)
                {
                    int recyclePoints = building.GetRecyclePoints(legendaryBuildingType);
                    recycleText = recyclePoints.ToString();
                }

                // BuildingName becomes the GameObject name, while BuildingLoca is used both for
                // the card title and for the tooltip.
                SetData(
                    image,
                    building.BuildingName,
                    locaId,
                    building.BuildingLoca,
                    buildingStack.count,
                    recycleText,
                    building.BuildingType != BuildingType.Keep,
                    buildingStack.infinite);
                
                if (showQualityStarsInsteadOfFrame)
                {
                    foreach (QualityElement star in this.qualityStars)
                    {
                        // Stars compare by the enums' integer order. A building whose value ranks
                        // second lights the stars for the first and second values but not the
                        // third. Legendary buildings still get stars.
                        star.frame.SetActive((int)star.buildingValue <= (int)building.BuildingValue);
                    }
                
                }
                else
                {
                    foreach (QualityElement qualityFrame in this.qualityFrames)
                    {
                        // Exactly one frame can match, and legendary buildings show none, since
                        // the legendary frame below takes its place.
                        qualityFrame.frame.SetActive(qualityFrame.buildingValue == building.BuildingValue && !isLegendaryBuilding);
                    }
                }

                if (isLegendaryBuilding)
                {
                    // The legendary entry must exist for this type. Without a custom frame,
                    // legendaryFrameImage keeps the sprite it already had, which matters when a
                    // card is reused for another stack.
                    Sprite customFrame = building.GetLegendaryBuildingByType(legendaryBuildingType).CustomFrame;
                    if (customFrame != null)
                    {
                        legendaryFrameImage.sprite = customFrame;
                    }
                }
                
                legendaryFrame.SetActive(isLegendaryBuilding);
                
                // The colour precedence is: a caller's custom colour, then the extra-card colour
                // for buildings outside any deck, then the deck's own colour.
                if (customColor.HasValue)
                {
                    if (tintBackgroundImage)
                    {
                        backgroundImage.color = customColor.Value;
                    }

                    deckBackground.color = customColor.Value;
                    // With a custom colour only the deck image and container are updated; deckName
                    // keeps its previous text.
                    if (building.MainBuildingInDeck != DeckType.None)
                    {
                        Deck deck = Configurations._configs.decks.GetDeckByType(building.MainBuildingInDeck);
                        if (deck != null)
                        {
                            if (deckImage != null)
                            {
                                deckImage.sprite = deck.Image;
                            }

                            deckContainer.SetActive(true);
                        }
                        else
                        {
                            deckContainer.SetActive(false);
                        }
                    }
                    else
                    {
                        deckContainer.SetActive(false);
                    }
                }
                else if (building.MainBuildingInDeck == DeckType.None)
                {
                    // Buildings in no deck take their colours from the matching extra card, but
                    // only when that entry asks for a custom colour. Otherwise the colours stay as
                    // they were, and the deck container is hidden either way.
                    ExtraCard extraCard = Configurations._configs.extraCards.GetBuildingExtraByType(building.BuildingType);
                    if (extraCard != null && extraCard.UseCustomColor)
                    {
                        if (tintBackgroundImage)
                        {
                            backgroundImage.color = extraCard.CustomColor;
                        }
                        
                        deckBackground.color = extraCard.CustomColor;
                    }

                    deckContainer.SetActive(false);
                }
                else if (deckName != null)
                {
                    // Deck name, colours and image are applied only when deckName is assigned.
                    // Without it, the colours are left unchanged and the container is hidden.
                    Deck deck = Configurations._configs.decks.GetDeckByType(building.MainBuildingInDeck);
                    if (deck != null)
                    {
                        deckName.SetLoca(deck.DeckLoca);
                        if (tintBackgroundImage)
                        {
                            backgroundImage.color = deck.Color;
                        }
                            
                        deckBackground.color = deck.Color;
                        if (deckImage != null)
                        {
                            deckImage.sprite = deck.Image;
                        }
                        
                        deckContainer.SetActive(true);
                    }
                    else
                    {
                        deckContainer.SetActive(false);
                    }
                }
                else
                {
                    deckContainer.SetActive(false);
                }

                if (showTooltip)
                {
                    tooltipTrigger.OverrideLocaId(building.BuildingLoca);
                }
                
                // Listeners receive the config object, not the stack, so count and legendary type
                // must be read from this card.
                OnBuildingChanged?.Invoke(building);
            }
        }

        public override void SelectCard()
        {
            // Selection is refused while the UI dependency rules block the building preview panel.
            // Otherwise the choice is handed to the current game, and unlike the base class this
            // does not toggle the button's own selected state.
            if (UiPanelDependencies.CanOpen(typeof(BuildingPreviewPanel)) == false)
            {
                return;
            }

            Game.currentGame.OnBuildingSelected(building.BuildingType, legendaryBuildingType);
        }

        public override void TryActivateRecycleButton(bool activate)
        {
            if (building.BuildingType != BuildingType.Keep)
            {
                // Keep buildings never touch the recycle button, so it stays as the prefab or an
                // earlier call left it. This also applies when SetCount drops to zero.
                recycleButtonObject.SetActive(activate && !isInifnte);
            }
        }

        public void Recyle()
        {
            Recyle(1);
        }

        public override void Recyle(int count = 1)
        {
            // Does nothing when no cards are left. Otherwise it plays the base particle effect and
            // sends a count clamped to zero or more to the game. The card's own count is not
            // reduced here.
            if (this.count > 0)
            {
                base.Recyle();
                count = Mathf.Max(count, 0);
                Game.currentGame. RecycleBuilding(building.BuildingType, legendaryBuildingType, count);
            }
        }

        public override void ShowInfo(bool show, Vector3 position, bool isGamepadHoverEmulation)
        {
            // Mouse hover, or gamepad hover with the dynamic option on, uses the floating panel at
            // the pointer position plus the serialized offset. Gamepad hover with the dynamic
            // option off uses the static panel, and only if that option is enabled.
            if (!isGamepadHoverEmulation || showDynamicCardInfoOnGamepadHoverEmulation)
            {
                if (showCardInfo && building != null)
                {
                    // Showing also needs the CardInfoHoverable's pointer flag, not just the show
                    // argument. Hiding is skipped while the card is selected and
                    // showTooltipWhileSelected is set.
                    if (show && cardInfoPointerHover)
                    {
                        CardInfoDynamicPanel.Instance.ShowBuildingInfo(building.BuildingType, legendaryBuildingType, position, transform.position, new Vector2(cardInfoOffsetX, cardInfoOffsetY));
                    }
                    else if (!showTooltipWhileSelected || !isSelected)
                    {
                        CardInfoDynamicPanel.Instance.HideBuildingInfo(building.BuildingType, legendaryBuildingType);
                    }
                }
            }
            else if (isGamepadHoverEmulation && showStaticCardInfoOnGamepadHoverEmulation)
            {
                if (showCardInfo && building != null)
                {
                    if (show && cardInfoPointerHover)
                    {
                        CardInfoStaticPanel.Instance.ShowBuildingInfo(building.BuildingType, legendaryBuildingType);
                    }
                    else if (!isSelected)
                    {
                        CardInfoStaticPanel.Instance.HideBuildingInfo(building.BuildingType, legendaryBuildingType);
                    }
                }
            }
        }
    }
}
