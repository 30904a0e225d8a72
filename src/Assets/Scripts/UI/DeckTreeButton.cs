/*
 * Drives one node of a deck upgrade tree: it draws the deck's art, switches highlight groups to
 * match the deck's unlock state, and picks the deck when clicked. Initialize must hand it its
 * DeckTreePanel before any click, and UpdateState restyles the node from the keep levels. A click
 * either confirms at once or, in select-and-confirm mode, makes this node the panel's current
 * selection and deselects the previous one. Confirm then disables the button and reports the deck
 * to the callback and to the current game.
 */
using System;
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Gameplay;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TerraScape.UI
{
    public class DeckTreeButton : SelectionButton
    {
        public Action<DeckType> onDeckSelectedCallback;
        
        [SerializeField] private DeckType deckType;
        [SerializeField] private Image colorImage;
        [SerializeField] private Image grayscaleImage;
        [SerializeField] private List<GameObject> unlockedHighlightObjects;
        [SerializeField] private List<GameObject> unlockedDisableObjects;
        [SerializeField] private List<GameObject> unlockableHighlightObjects;
        [SerializeField] private List<GameObject> lockedHighlightObjects;
        [SerializeField] private List<GameObject> unavailableHighlightObjects;
        [SerializeField] private List<GameObject> selectionHighlightObjects;

        /// <summary>
        /// Looked up on first access and cached; a failed lookup leaves it null, so the lookup is
        /// retried on each later access.
        /// </summary>
        private Deck _deck;
        private Deck deck
        {
            get {
                if (_deck == null)
                {
                    _deck = Configurations._configs.decks.GetDeckByType(deckType);
                }
                return _deck;
            }
        }
        private DeckTreePanel deckTreePanel;

        public void Initialize(DeckTreePanel deckTreePanel)
        {
            this.deckTreePanel = deckTreePanel;
        }

        public void Start()
        {
            UpdateDeck();
        }
        
        public void UpdateDeck()
        {
            if (deck != null)
            {
                var sprite = deck.Image != null ? deck.Image : Configurations._configs.decks.DefaultImage;
                // The grayscale image gets the deck's disabled sprite, or the default image when
                // it has none; the tint and color images are optional.
                var spriteDisabled = deck.ImageDisabled != null ? deck.ImageDisabled : Configurations._configs.decks.DefaultImage;
                icon.sprite = sprite;
                if (tintImage != null)
                {
                    tintImage.color = deck.TintColor;    
                }
                if (colorImage != null)
                {
                    colorImage.color = deck.Color;    
                }
                if (grayscaleImage != null)
                {
                    grayscaleImage.sprite = spriteDisabled;    
                }

                locaText.SetLoca(deck.DeckLoca);
            }   
        }

        /// <summary>
        /// The button ends up interactable only when the deck is Unlockable and canUpgrade is true,
        /// because SetUnlockState enables it for Unlockable and this line may disable it again. For
        /// example, Unlockable with canUpgrade false stays disabled, and Locked stays disabled
        /// whatever canUpgrade is.
        /// </summary>
        public void UpdateState(bool canUpgrade, int currentKeepLevel, int nextKeepLevel)
        {
            if(deck != null && SetUnlockState(GameHelper.GetDeckUnlockState(deck, currentKeepLevel, nextKeepLevel)))
            {
                button.interactable = canUpgrade;
            }
        }

        /// <summary>
        /// Every group is switched on each call, so a group shows only in its own state; returns
        /// whether the state is Unlockable.
        /// </summary>
        private bool SetUnlockState(DeckUnlockState unlockState)
        {
            SetContentStates(selectionHighlightObjects, unlockState == DeckUnlockState.SelectedAndConfirmed);
            SetContentStates(unlockedHighlightObjects, unlockState == DeckUnlockState.Unlocked);
            // Inverse group: these objects show in every state except Unlocked.
            SetContentStates(unlockedDisableObjects, unlockState != DeckUnlockState.Unlocked);
            SetContentStates(unlockableHighlightObjects, unlockState == DeckUnlockState.Unlockable);
            SetContentStates(lockedHighlightObjects, unlockState == DeckUnlockState.Locked);
            SetContentStates(unavailableHighlightObjects, unlockState == DeckUnlockState.NotAvailable);
            button.interactable = unlockState == DeckUnlockState.Unlockable;

            return unlockState == DeckUnlockState.Unlockable;
        }

        private void SetContentStates(List<GameObject> objects, bool state)
        {
            if (objects == null || objects.Count == 0)
            {
                return;
            }
            for (int i = 0; i < objects.Count; i++)
            {
                objects[i].SetActive(state);
            }
        }

        /// <summary>
        /// Ignored unless interactable, which after UpdateState means Unlockable and upgradable.
        /// </summary>
        public void SelectDeck()
        {
            if (!button.interactable) return;
            
            if (deckTreePanel.SelectAndConfirm)
            {
                if (deckTreePanel.CurrentDeckSelection != null)
                {
                    deckTreePanel.CurrentDeckSelection.DeselectDeck();
                }
                // SelectedAndConfirmed also disables the button, so clicking this node again does
                // nothing until it is deselected.
                SetUnlockState(DeckUnlockState.SelectedAndConfirmed);
                deckTreePanel.CurrentDeckSelection = this;
            }
            else
            {
                Confirm();
            }
        }
        
        /// <summary>
        /// Restoring Unlockable re-enables the button regardless of the canUpgrade last passed to
        /// UpdateState.
        /// </summary>
        public void DeselectDeck()
        {
            SetUnlockState(DeckUnlockState.Unlockable);
        }

        public void Confirm()
        {
            // Disabled first so a repeated click cannot report twice; a None type is disabled but
            // not reported.
            button.interactable = false;

            if (deckType != DeckType.None)
            {
                onDeckSelectedCallback?.Invoke(deckType);
                
                Game.currentGame.OnDeckChosen(deckType);
            }
        }
        
        protected override void OnHover(bool hover, PointerEventData eventData, bool isGamepadHoverEmulation = false)
        {
            // Unlike the other deck buttons, a hover without pointer data does nothing here, so
            // the panel is neither shown nor hidden.
            if (eventData == null) return;
            ShowInfo(true, (Vector3)eventData.position);
        }
        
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
