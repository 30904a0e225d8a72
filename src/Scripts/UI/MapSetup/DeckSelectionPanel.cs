/*
 * Builds and runs the deck-picking UI: AddDeckSelection fills a container with one button per
 * deck, then one per extra card stack, optionally with separators, and wires each button's choice
 * back to the current game. Buttons and separators are kept in two lists so Clear can destroy them
 * before the next fill. While the panel is the active UI state, the previous and next card actions
 * step a shared index through the button list and move the global selection, and GetFirstSelection
 * reuses that index. ShowSelectionPanel and SelectDeck both do nothing while the panel is not
 * interactable.
 */
using System.Collections.Generic;
using DG.Tweening;
using MyBox;
using TerraScape.Configs;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace TerraScape.UI
{
    public class DeckSelectionPanel : Panel, IUiPanelState
    {
        [SerializeField] private DeckSelectionButton defaultDeckButton = null;
        [SerializeField] private ExtraSelectionButton defaultExtraButton = null;
        [SerializeField] private RectTransform decksContainer = null;
        [SerializeField] private float flipAnimationDelayPerCard = 0.1f;
        [SerializeField] private bool spawnSeperators = false;
        /// <summary>
        /// Shown in the inspector only when spawnSeperators is on; one copy goes before the first
        /// button and one after every button, so n buttons get n + 1 separators.
        /// </summary>
        [SerializeField, ConditionalField(nameof(spawnSeperators))] private RectTransform deckButtonSeperator = null;
        /// <summary>
        /// The inverted ConditionalField shows this flag only when spawnSeperators is off, matching
        /// AddDeckSelection, which spawns the deck-to-extra separator only in that case.
        /// </summary>
        [SerializeField, ConditionalField(nameof(spawnSeperators), true)] private bool spawnSeperatorBetweenDeckAndExtra = true;
        [SerializeField, ConditionalField(nameof(spawnSeperatorBetweenDeckAndExtra))] private RectTransform deckAndExtraSeperator = null;
        [SerializeField] public UnityEngine.Events.UnityEvent onShowEvent = null;
        [SerializeField] public UnityEngine.Events.UnityEvent onHideEvent = null;


        [SerializeField] InputActionReference previousCardAction = null;
        [SerializeField] InputActionReference nextCardAction = null;
        /// <summary>
        /// Index into deckButtons of the button last reached by card cycling; it is not reset when
        /// the list is refilled, so GetFirstSelection checks that it is still in range.
        /// </summary>
        int cardSelectionIndex = 0;
        /// <summary>
        /// Holds deck buttons and extra buttons in display order, decks first, so one index covers
        /// both kinds.
        /// </summary>
        List<SelectionButton> deckButtons = new List<SelectionButton>();
        List<RectTransform> deckSeperators = new List<RectTransform>();

        CardCycling cardCycling = new CardCycling();



        /// <summary>
        /// Acts only when the requested state differs from the current one; otherwise the call does
        /// nothing, whatever the interactable state.
        /// </summary>
        public void ShowSelectionPanel(bool show = true, bool showEffect = true)
        {
            if (isActive != show)
            {
                if (!IsPanelInteractable()) return;
                SetPanelInteractable(false);

                // Without the effect the content is switched directly and neither onShowEvent nor
                // onHideEvent is raised; the events fire only on the animated path.
                if (!showEffect)
                {
                    SetContentActive(show);
                    return;
                }

                ActivateContent(show);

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

        public void ToggleSelectionPanel()
        {
            Gameplay.Game.currentGame.ToggleDeckSelection();
        }

        /// <summary>
        /// Only affects a CanvasGroup on this same GameObject; if there is none, the call does
        /// nothing.
        /// </summary>
        public void SetInteractable(bool interactible)
        {
            CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
            if (canvasGroup != null)
            {
                canvasGroup.interactable = interactible;
            }
        }

        /// <summary>
        /// Ignored when the panel is hidden or locked, or when index is past the last button; after
        /// the selection animation starts, every button is made non-interactable so no second pick
        /// can begin.
        /// </summary>
        public void SelectDeck(int index)
        {
            if (isActive && index < deckButtons.Count && IsPanelInteractable())
            {
                deckButtons[index].SelectDeckWithAnimations();
                SetDecksToNotInteractable();
            }
        }

        public void SetDecksToNotInteractable()
        {
            for (int i = 0; i < deckButtons.Count; i++)
            {
                deckButtons[i].SetToNotInteractable();
            }
        }

        /// <summary>
        /// Rebuilds the list from scratch. Flip delays grow with position: with the default 0.1 and
        /// three decks, the decks get 0, 0.1 and 0.2 seconds and the first extra stack continues at
        /// 0.3, because i is not reset between the two loops.
        /// </summary>
        public void AddDeckSelection(List<DeckType> decks, List<DeckType> newlyUnlockedDecks, List<DeckType> newlyUnlockedBuildingDecks, List<DeckType> currentNewlyUnlockedDecks, List<DeckType> currentNewlyUnlockedBuildingDecks, List<CardStack> currentSelectableExtraCardStacks)
        {
            Clear();

            if (spawnSeperators && deckButtonSeperator != null)
            {
                RectTransform seperator = Instantiate(this.deckButtonSeperator, decksContainer);
                deckSeperators.Add(seperator);
            }

            int i = 0;
            foreach (DeckType type in decks)
            {
                DeckSelectionButton deckSelection = Instantiate(defaultDeckButton, decksContainer);
                // The unlock icons and effects are set inside the callback handed to SetDeck
                // together with the delay, not immediately here.
                deckSelection.SetDeck(type, i * flipAnimationDelayPerCard, () =>
                {
                    bool unlockDeck = newlyUnlockedDecks != null && newlyUnlockedDecks.Contains(type);
                    // A deck counts as a current unlock only if it is also newly unlocked; because
                    // of the short-circuit, currentNewlyUnlockedDecks is consulted only in that
                    // case.
                    bool currentUnlock = unlockDeck && currentNewlyUnlockedDecks.Contains(type);
                    deckSelection.ShowNewUnlockIcon(unlockDeck);
                    deckSelection.ShowNewUnlockVfx(currentUnlock);

                    bool unlockBuildingDeck = newlyUnlockedBuildingDecks.Contains(type);
                    bool currentBuildingUnlock = unlockBuildingDeck && currentNewlyUnlockedBuildingDecks.Contains(type);
                    // A deck that is itself newly unlocked hides its building-unlock icon and
                    // effect, so only the deck unlock is shown.
                    deckSelection.ShowNewUnlockedBuildingIcon(unlockBuildingDeck && !unlockDeck);
                    deckSelection.ShowNewUnlockedBuildingVfx(currentBuildingUnlock && !unlockDeck);

                });
                deckSelection.onDeckSelectedCallback += (deckType) => { Gameplay.Game.currentGame.OnDeckSelected(deckType); };

                deckButtons.Add(deckSelection);

                i++;

                if (spawnSeperators && deckButtonSeperator != null)
                {
                    RectTransform seperator = Instantiate(this.deckButtonSeperator, decksContainer);
                    deckSeperators.Add(seperator);
                }
            }
            // Used only when per-button separators are off, and only if at least one extra stack
            // follows the decks.
            if (!spawnSeperators && spawnSeperatorBetweenDeckAndExtra && deckAndExtraSeperator != null && currentSelectableExtraCardStacks.Count > 0)
            {
                RectTransform seperator = Instantiate(this.deckAndExtraSeperator, decksContainer);
                deckSeperators.Add(seperator);
            }
            foreach (CardStack cardStack in currentSelectableExtraCardStacks)
            {
                ExtraSelectionButton extraSelection = Instantiate(defaultExtraButton, decksContainer);
                extraSelection.SetExtra(cardStack, i * flipAnimationDelayPerCard);
                extraSelection.onExtraSelectedCallback += (cardStack) => { Gameplay.Game.currentGame.OnExtraCardStackSelected(cardStack); };

                deckButtons.Add(extraSelection);

                i++;

                if (spawnSeperators && deckButtonSeperator != null)
                {
                    RectTransform seperator = Instantiate(this.deckButtonSeperator, decksContainer);
                    deckSeperators.Add(seperator);
                }
            }


            RebuildLayout();
        }

        public void Clear()
        {
            foreach (SelectionButton button in deckButtons)
            {
                Destroy(button.gameObject);
            }
            deckButtons.Clear();
            // Separators are only ever created under one of these two flags.
            if (spawnSeperators || spawnSeperatorBetweenDeckAndExtra)
            {
                foreach (RectTransform seperator in deckSeperators)
                {
                    Destroy(seperator.gameObject);
                }
                deckSeperators.Clear();
            }
        }

        #region IState

        /// <summary>
        /// Any building preview is deselected first, then the previous and next actions are bound
        /// to the handlers that step the selection index.
        /// </summary>
        public void OnStateEnter()
        {
            if (Gameplay.Game.currentGame && Gameplay.Game.currentGame.HasBuildingPreview)
            {
                Gameplay.Game.currentGame.DeselectCurrentPreview();
            }

            cardCycling.OnEnable(previousCardAction, PreviousCardAction, nextCardAction, NextCardAction);
        }

        public void OnStateUpdate()
        {
            // With keyboard input the cycling update is skipped for that frame.
            if (Gameplay.PlayerInput.IsKeyboard)
            {
                return;
            }

            cardCycling.OnUpdate();
        }

        /// <summary>
        /// Reverses the binding made in OnStateEnter, clears the global selection and hides the
        /// card info panel if one is registered.
        /// </summary>
        public void OnstateExit()
        {
            cardCycling.OnDisable();

            SelectionManager.Selection = null;

            if (UiManager.TryGetPanel(out CardInfoDynamicPanel cardInfo))
            {
                cardInfo.HideInfo();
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

        /// <summary>
        /// Moves only to an existing button: past either end it returns null and leaves
        /// cardSelectionIndex unchanged, so cycling stops at the first and last button instead of
        /// wrapping. With four buttons at index 3, next asks for 4, gets null and stays on 3.
        /// </summary>
        private SelectionButton SetCardButton(int index)
        {
            if (index >= 0)
            {
                SelectionButton nextButton = GetButtonByIndex(index);
                if (nextButton != null)
                {
                    cardSelectionIndex = index;
                    SelectionManager.Selection = nextButton.gameObject;
                    return nextButton;
                }
            }
            return null;
        }
        private SelectionButton GetButtonByIndex(int index)
        {
            if (index >= 0 && index < deckButtons.Count)
            {
                return deckButtons[index];
            }
            else return null;
        }
        /// <summary>
        /// Starts from the remembered index; if the list has shrunk below it, the index resets to
        /// 0, and an empty list yields null.
        /// </summary>
        public override GameObject GetFirstSelection()
        {
            SelectionButton nextButton = GetButtonByIndex(cardSelectionIndex);
            if (nextButton == null)
            {
                cardSelectionIndex = 0;
                nextButton = GetButtonByIndex(cardSelectionIndex);
            }
            if (nextButton != null)
            {
                return nextButton.gameObject;
            }
            return null;
        }
        #endregion
    }
}
