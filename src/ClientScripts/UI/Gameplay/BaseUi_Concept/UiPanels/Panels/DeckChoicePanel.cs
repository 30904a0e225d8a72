/*
 * Shows a set of deck choice buttons and reports the picked deck to Game.currentGame.OnDeckChosen.
 * AddDeckChoice rebuilds the buttons from a list of DeckType and wires each button's selection
 * callback to SetSelectedDeck. That method records the deck, locks every button and reports the
 * choice. As a panel state, OnStateEnter enables CardCycling with the previous/next input actions,
 * OnStateUpdate drives it except on keyboard, and OnstateExit disables it. Cycling moves
 * cardSelectionIndex, which GetFirstSelection also reads to pick the initially selected button.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using UnityEngine.Events;
using System.Collections.Generic;
using MyBox;
using UnityEngine.InputSystem;
using TerraScape.Gameplay;
using TerraScape.Configs;
using TerraScape.WFC;

namespace TerraScape.UI
{
    public class DeckChoicePanel : Panel, IUiPanelState
    {
        [SerializeField][FormerlySerializedAs("defaultDeckButton")] DeckChoiceButton deckButtonPrefab;
        /// <summary>
        /// Holds the buttons created by the last AddDeckChoice; Clear destroys them and empties the
        /// list.
        /// </summary>
        List<DeckChoiceButton> deckChoiceButtons = new List<DeckChoiceButton>();

        [SerializeField] RectTransform decksContainer;
        [SerializeField] UnityEngine.UI.ToggleGroup decksToggleGroup;
        [SerializeField] bool spawnSeperators;
        /// <summary>
        /// Separator prefab, used only when spawnSeperators is true.
        /// </summary>
        [SerializeField][ConditionalField(nameof(spawnSeperators))] RectTransform deckButtonSeperator;
        List<RectTransform> deckSeperators = new List<RectTransform>();

        [SerializeField] public UnityEvent onShowEvent;
        [SerializeField] public UnityEvent onHideEvent;

        /// <summary>
        /// Holds DeckType's default value until a button reports a selection through
        /// SetSelectedDeck.
        /// </summary>
        DeckType currentSelectedDeck;

        [SerializeField] float flipAnimationDelayPerCard = .1f;


        public void ShowChoicePanel(bool show = true, bool showEffect = true)
        {
            // Does nothing when the panel is already in the requested state, so the show and hide
            // events fire only on a real change.
            if (isActive != show)
            {
                if (!showEffect)
                {
                    // Without the effect, content is toggled directly and neither onShowEvent nor
                    // onHideEvent is invoked.
                    SetContentActive(show);
                }
                else
                {
                    ActivateContent(show, null, true);

                    if (show)
                    {
                        onShowEvent?.Invoke();
                    }
                    else
                    {
                        onHideEvent?.Invoke();
                    }
                }
            }
        }

        public void SetInteractable(bool interactable)
        {
            // Without a CanvasGroup on this object the call has no effect.
            var canvasGroup = GetComponent<CanvasGroup>();
            if (canvasGroup != null)
            {
                canvasGroup.interactable = interactable;
            }
        }

        public void ChooseSelectedDeck()
        {
            // Ignored while the panel is hidden, so a deck is reported only from a visible panel.
            if (isActive == true)
            {
                SetDecksToNotInteractable();
                Game.currentGame.OnDeckChosen(currentSelectedDeck);
            }
        }

        public void SetDecksToNotInteractable()
        {
            for(int i=0; i< deckChoiceButtons.Count; i++)
            {
                deckChoiceButtons[i].SetToNotInteractable();
            }
        }

        public void AddDeckChoice(List<DeckType> decks)
        {
            // Clearing first makes each call replace the previous decks rather than add to them.
            Clear();

            // One separator goes before the first deck and one after each deck, so n decks give
            // n+1 separators. Separators are parented under the toggle group's transform, while
            // buttons go under decksContainer.
            if (spawnSeperators)
            {
                RectTransform seperator = Instantiate(deckButtonSeperator, decksToggleGroup.transform);
                deckSeperators.Add(seperator);
            }

            int i = 0;
            foreach (var deck in decks)
            {
                DeckChoiceButton deckChoice = Instantiate(deckButtonPrefab, decksContainer);
                deckChoice.ShowDeckChoice(deck);

                // Selecting any button immediately locks all buttons and reports its deck, without
                // waiting for ChooseSelectedDeck.
                deckChoice.onSelectedCallback += SetSelectedDeck;
                deckChoiceButtons.Add(deckChoice);

                // Without a toggle group, each button's Toggle switches independently.
                if (decksToggleGroup != null)
                {
                    deckChoice.Toggle.group = decksToggleGroup;
                }

                i++;

                if (spawnSeperators)
                {
                    RectTransform seperator = Instantiate(deckButtonSeperator, decksToggleGroup.transform);
                    deckSeperators.Add(seperator);
                }
            }

            // The layout is rebuilt once, after all buttons and separators exist.
            RebuildLayout();

        }

        private void SetSelectedDeck(DeckType deckType)
        {
            currentSelectedDeck = deckType;
            SetDecksToNotInteractable();
            Game.currentGame.OnDeckChosen(deckType);
        }


        public void Clear()
        {
            foreach (var deckChoice in deckChoiceButtons)
            {
                Destroy(deckChoice.gameObject);
            }

            deckChoiceButtons.Clear();
            // Separators are destroyed only while spawnSeperators is true.
            if (spawnSeperators)
            {
                foreach (var seperator in deckSeperators)
                {
                    Destroy(seperator.gameObject);
                }
                deckSeperators.Clear();
            }
        }

        [SerializeField] InputActionReference previousCardAction;
        [SerializeField] InputActionReference nextCardAction;
        CardCycling cardCycling = new CardCycling();
        int cardSelectionIndex;
        public void OnStateEnter()
        {
            // Any building preview is deselected before card cycling starts.
            if (Game.currentGame != null && Game.currentGame.HasBuildingPreview)
            {
                Game.currentGame.DeselectCurrentPreview();
            }

            cardCycling.OnEnable(previousCardAction, PreviousCardAction, nextCardAction, NextCardAction);
        }

        public void OnStateUpdate()
        {
            // With keyboard input, cycling is not updated each frame.
            if (TerraScape.Gameplay.PlayerInput.IsKeyboard)
                return;
            cardCycling.OnUpdate();
        }

        public void OnstateExit()
        {
            cardCycling.OnDisable();

            // Leaving the state clears the current selection and hides the card info panel if one
            // is registered.
            SelectionManager.Selection = null;
            if (UiManager.TryGetPanel<CardInfoDynamicPanel>(out var panel))
            {
                panel.HideInfo();
            }
        }

        private void NextCardAction(InputAction.CallbackContext obj)
        {
            SetCardButton(cardSelectionIndex + 1);
        }

        private void PreviousCardAction(InputAction.CallbackContext obj)
        {
            SetCardButton(cardSelectionIndex - 1);
        }

        private DeckChoiceButton SetCardButton(int index)
        {
            // An out-of-range index returns null and leaves cardSelectionIndex unchanged, so
            // cycling stops at the ends instead of wrapping. For example, with three buttons at
            // index 2, Next asks for 3 and the selection stays where it is.
            if(index >= 0)
            {
                var button = GetDeckChoiceButton(index);
                if(button != null)
                {
                    cardSelectionIndex = index;
                    SelectionManager.Selection = button.gameObject;
                    return button;
                }
            }
            return null;
        }

        private DeckChoiceButton GetDeckChoiceButton(int index)
        {
            if (index >= 0 && index < deckChoiceButtons.Count)
            {
                return deckChoiceButtons[index];
            }
            return null;
        }

        public override GameObject GetFirstSelection()
        {
            var deckButton = GetDeckChoiceButton(cardSelectionIndex);
            // A stale index, such as one left from a longer list before the buttons were rebuilt,
            // falls back to 0; with no buttons at all the result is null.
            if(deckButton == null)
            {
                cardSelectionIndex = 0;
                deckButton = GetDeckChoiceButton(cardSelectionIndex);
            }

            if(deckButton != null)
            {
                return deckButton.gameObject;
            }
            return null;
        }
    }
}
