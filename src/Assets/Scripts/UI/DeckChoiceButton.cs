/*
 * Fills a deck-choice card from the deck configuration and reports the player's pick.
 * ShowDeckChoice must run first. It stores the deck type, hands it to the nested
 * DeckSelectionButton for icon and name, sets the description, and builds one influence icon per
 * biome and feature synergy. SelectDeck then plays the select sound and passes that stored type to
 * onSelectedCallback. Hovering opens the dynamic card info panel for the same type, using the
 * pointerHover flag inherited from Hoverable.
 */
using MyBox;
using System;
using TerraScape.Audio;
using TerraScape.Configs;
using TerraScape.Loca;
using TerraScape.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Helper = TerraScape.Utilities.Helper;

namespace TerraScape.UI
{
    [RequireComponent(typeof(Button))]
    public class DeckChoiceButton : Hoverable<Button>
    {
        [SerializeField] public Toggle toggle;
        [SerializeField] public Button button;
        [SerializeField] private DeckSelectionButton deckButton;
        [SerializeField] private TMPLocalization descriptionText;
        [SerializeField] private RectTransform biomeInfluenceContainer;        
        [SerializeField] private RectTransform featureInfluenceContainer;

        [SerializeField] protected TooltipTrigger tooltipTrigger;
        
        [SerializeField] private AudioClip onHoverClip;
        [SerializeField] private float onHoverVolume = 1f;

        [SerializeField] private AudioClip onSelectClip;
        [SerializeField] private float onSelectVolume = 1f;

        [SerializeField] private InfluenceIcon influenceIconPrefab;

        [SerializeField] protected bool showTooltip;
        
        [SerializeField] private bool showCardInfo = true;

        [SerializeField] [ConditionalField(nameof(showCardInfo))]
        protected float cardInfoOffsetX;
        
        [SerializeField] [ConditionalField(nameof(showCardInfo))]
        protected float cardInfoOffsetY;

        public Action<DeckType> onSelectedCallback;
        public Toggle Toggle => toggle;

        /// <summary>
        /// Written only by ShowDeckChoice and read by SelectDeck and the hover panel, so before the
        /// first ShowDeckChoice both use the enum's default value.
        /// </summary>
        private DeckType deckType;

        public void ShowDeckChoice(DeckType deckType)
        {
            this.deckType = deckType;
            // The result is used below without a null check, so the type must exist in the deck
            // configuration.
            Deck deck = Configurations._configs.decks.GetDeckByType(deckType);

            deckButton.SetDeck(deckType);

            descriptionText.SetLoca(deck.DeckDescriptionLoca);

            // Each synergy gets its own icon, in the order the deck lists them, added to whatever
            // the container already holds; feature synergies follow the same pattern under their
            // own container.
            foreach (HexCellBiome bType in deck.DeckBiomeSynergies)
            {
                MapBiome biome = Configurations._configs.mapBiomes.GetBiomeByType(bType);
                InfluenceIcon influenceIcon = Instantiate(influenceIconPrefab, biomeInfluenceContainer);
                InfluenceInfo influence = new(InfluenceType.Biome, bType.ToLocaId(), bType.ToTooltipLocaId(), biome.Image, 0, false, false, true);
                influenceIcon.ShowInfluence(influence, true, false, false, false, false, false, true);
            }

            foreach (HexCellFeature fType in deck.DeckFeaturesSynergies)
            {
                MapFeature feature = Configurations._configs.mapFeatures.GetMapFeatureByType(fType);
                InfluenceIcon influenceIcon = Instantiate(influenceIconPrefab, featureInfluenceContainer);
                InfluenceInfo influence = new(InfluenceType.Feature, fType.ToLocaId(), fType.ToTooltipLocaId(), feature.Image, 0, false, false, true);
                influenceIcon.ShowInfluence(influence, true, false, false, false, false, false, true);
            }


            if (showTooltip)
            {
                tooltipTrigger.OverrideLocaId(deck.DeckLoca);
            }
        }

        /// <summary>
        /// Does not check or change the interactable state, so every call plays the sound and
        /// reports again.
        /// </summary>
        public void SelectDeck()
        {
            AudioSystem.Spawn2DSourceOneShot(onSelectClip, onSelectVolume, AudioChannel.UI);
            onSelectedCallback?.Invoke(deckType);
        }

        /// <summary>
        /// Either control may be unassigned and is disabled only if present; nothing here
        /// re-enables them.
        /// </summary>
        public void SetToNotInteractable()
        {
            if (toggle != null) toggle.interactable = false;
            if (button != null) button.interactable = false;
        }

        /// <summary>
        /// The hover argument is not used: ShowInfo is always asked to show, and pointerHover
        /// decides open or close. Without pointer data, as under gamepad emulation, the panel is
        /// placed at the origin.
        /// </summary>
        protected override void OnHover(bool hover, PointerEventData eventData, bool isGamepadHoverEmulation = false)
        {
            Vector3 pos = eventData != null ? eventData.position : Vector3.zero;
            ShowInfo(true, pos);
        }

        /// <summary>
        /// Does nothing with showCardInfo off. While the pointer is over the button, it opens the
        /// deck info at the pointer, anchored to this transform and shifted by the serialized
        /// offsets. Otherwise it hides this deck's info.
        /// </summary>
        private void ShowInfo(bool show, Vector3 position)
        {
            if (showCardInfo)
            {
                if (show && pointerHover)
                {
                    CardInfoDynamicPanel.Instance.ShowDeckCategoryInfo(deckType, position, transform.position, new Vector2(cardInfoOffsetX, cardInfoOffsetY), true);
                    return;
                }
           
                CardInfoDynamicPanel.Instance.HideDeckInfo(deckType);
            }
        }
        
        public void OnHoverAudio()
        {
            AudioSystem.Spawn2DSourceOneShot(onHoverClip, onHoverVolume, AudioChannel.UI);
        }
    }
}
