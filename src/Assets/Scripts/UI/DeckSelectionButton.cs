/*
 * Shows a deck, or an extra card, as a selectable button and reports which deck was chosen.
 * SetDeck or SetExtra takes the image and localisation key from the configurations and passes them
 * to the base class's Show. SetExtra clears the deck type, so a later SelectDeck disables the
 * button without reporting. The VFX methods cache their last state to skip repeated calls.
 * Hovering can clear those highlights and opens the dynamic deck info panel while the pointer
 * stays over the button.
 */
using MyBox;
using System;
using System.Collections.Generic;
using TerraScape.Configs;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TerraScape.UI
{
    public class DeckSelectionButton : SelectionButton
    {
        public Action<DeckType> onDeckSelectedCallback;

        [SerializeField] private List<GameObject> newUnlockHighlights = new List<GameObject>();
        [SerializeField] private GameObject newUnlockIcon;
        [SerializeField] private GameObject newUnlockBuildingIcon;
        [SerializeField] private GameObject newUnlockBuildingHighlight;
        [SerializeField] private DeckType deckType;

        /// <summary>
        /// Both start false, so a first VFX call with highlighted false is skipped because the
        /// state already matches.
        /// </summary>
        private bool isNewUnlockHighlighted = false;
        private bool isNewUnlockBuildingHighlighted = false;
        
        public void SetDeck(DeckType type, float animationDelay = 0f, Action callback = null)
        {
            deckType = type;
            Deck deck = Configurations._configs.decks.GetDeckByType(deckType);
            // For a type missing from the configuration, nothing changes apart from the stored
            // type.
            if (deck != null)
            {
                // Without a deck image the default image is used and the tint becomes black.
                // hideLoca is true only in that no-image case and only when hideLocaIfIconIsGiven
                // is set.
                var sprite = deck.Image != null ? deck.Image : Configurations._configs.decks.DefaultImage;
                var tintColor = deck.Image != null ? deck.TintColor : Color.black;
                var hideLoca = hideLocaIfIconIsGiven && deck.Image == null;
                locaText.SetLoca(deck.DeckLoca);
                nameContainer?.gameObject.SetActive(false);
                button.interactable = true;
                Show(sprite, tintColor, hideLoca, animationDelay, callback);

                if (showTooltip)
                {
                    tooltipTrigger.OverrideLocaId(deck.DeckLoca);
                }
            }   
        }
        
        public void SetExtra(CardStack extraCardStack, float animationDelay = 0f, Action callback = null)
        {
            // None marks the button as holding no deck, which SelectDeck checks before reporting.
            deckType = DeckType.None;
            ExtraCard extra = Configurations._configs.extraCards.GetExtraByType(extraCardStack.cardType);
            if (extra != null)
            {
                var sprite = extra.Image != null ? extra.Image : Configurations._configs.decks.DefaultImage;
                // Same look rules as SetDeck, except the tint is black even when the extra has its
                // own image.
                var tintColor = Color.black;
                var hideLoca = hideLocaIfIconIsGiven && extra.Image == null;
                locaText.SetLoca(extra.CardLoca);
                nameContainer?.gameObject.SetActive(false);
                button.interactable = true;
                Show(sprite, tintColor, hideLoca, animationDelay, callback);

                if (showTooltip)
                {
                    tooltipTrigger.OverrideLocaId(extra.CardLoca);
                }
            }
        }

        public void ShowNewUnlockIcon(bool highlighted = true)
        {
            if (newUnlockHighlights != null)
            {
                newUnlockIcon?.SetActive(highlighted);
            }
        }
        
        public void ShowNewUnlockedBuildingIcon(bool highlighted = true)
        {
            if (newUnlockBuildingHighlight != null)
            {
                newUnlockBuildingIcon?.SetActive(highlighted);
            }
        }
        
        /// <summary>
        /// Acts only when the requested state differs from the cached one, then sets every listed
        /// object to it; unassigned entries are skipped.
        /// </summary>
        public void ShowNewUnlockVfx(bool highlighted = true)
        {
            if (isNewUnlockHighlighted != highlighted && newUnlockHighlights != null)
            {
                isNewUnlockHighlighted = highlighted;
                foreach (GameObject gameObject in newUnlockHighlights)
                {
                    gameObject?.SetActive(highlighted);
                }
            }
        }
        
        public void ShowNewUnlockedBuildingVfx(bool highlighted = true)
        {
            if (isNewUnlockBuildingHighlighted != highlighted && newUnlockBuildingHighlight != null)
            {
                isNewUnlockBuildingHighlighted = highlighted;
                newUnlockBuildingHighlight?.SetActive(highlighted);
            }
        }

        /// <summary>
        /// One-shot: the first call while interactable disables the button and clears pointerHover,
        /// so the next info check hides the panel. Further calls do nothing until SetDeck or
        /// SetExtra re-enables it.
        /// </summary>
        public void SelectDeck()
        {
            if (button.interactable)
            {
                button.interactable = false;
                pointerHover = false;

                if (deckType != DeckType.None)
                {
                    onDeckSelectedCallback?.Invoke(deckType);
                }
            }
        }
        
        protected override void OnHover(bool hover, PointerEventData eventData, bool isGamepadHoverEmulation = false)
        {
            // With hideVfxOnHover set, any hover event, entering or leaving, turns the unlock
            // highlights off until they are shown again.
            if (hideVfxOnHover)
            {
                ShowNewUnlockVfx(false);
                ShowNewUnlockedBuildingVfx(false);
            }
            Vector3 pos = eventData != null ? eventData.position : Vector3.zero;
            ShowInfo(true, pos);
        }

        /// <summary>
        /// Does nothing with showCardInfo off. Opens the panel while pointerHover is set, passing
        /// false as the final flag where DeckChoiceButton passes true; otherwise hides it.
        /// </summary>
        private void ShowInfo(bool show, Vector3 position)
        {
            if (showCardInfo)
            {
                if (show && pointerHover)
                {
                    CardInfoDynamicPanel.Instance.ShowDeckCategoryInfo(deckType, position, transform.position, new Vector2(cardInfoOffsetX, cardInfoOffsetY), false);
                    return;
                }
                CardInfoDynamicPanel.Instance.HideDeckInfo(deckType);
            }
        }
    }
}
