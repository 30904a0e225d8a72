/*
 * Drives the deck tree panel. When it is shown, it reads the local player's current and next keep
 * upgrade steps, decides whether the next step can be afforded, and sends the resulting keep
 * levels to every tree level and deck button. Deck buttons report a pick through
 * CurrentDeckSelection, and ConfirmDeck passes that pick back to its button. While the panel is
 * the active UI state, it locks the map camera for gamepad input, follows control-scheme changes,
 * and ticks an optional restricted navigation built in Awake.
 */
using System.Collections.Generic;
using MyBox;
using TerraScape.Configs;
using TerraScape.Networking;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using UnityEngine.Events;
using TerraScape.Map;
using TerraScape.Gameplay;


namespace TerraScape.UI
{
    public class DeckTreePanel : Panel, IUiPanelState
    {
        [Header("Deck Tree")]
        [SerializeField] private List<DeckTreeLevel> treeLevels = null;
        [SerializeField] private List<DeckTreeButton> deckTreeButtons = null;
        [SerializeField] public UnityEvent onShowEvent = null;
        [SerializeField] public UnityEvent onHideEvent = null;

        [Header("Confirmation")]
        [SerializeField] private bool selectAndConfirm = true;
        [SerializeField] private Button confirmButton = null;

        [Header("Navigation")]
        [SerializeField, ConditionalField(nameof(useCustomExplicitNavigation), true)] private bool useCustomAutoNavigation = true;
        [SerializeField, ConditionalField(nameof(useCustomAutoNavigation), true)] private bool useCustomExplicitNavigation = false;
        [SerializeField] private float selectionCooldown = 0.25f;
        [SerializeField] private InputActionReference uiNavigationReference = null;
        [SerializeField] private UnityEngine.UI.Selectable[] additionalSelectables = null;
        CustomNavigation restrictedNavigation = null;

        DeckTreeButton currentDeckSelection = null;

        public bool SelectAndConfirm => selectAndConfirm;
        public DeckTreeButton CurrentDeckSelection
        {
            get
            {
                return currentDeckSelection;
            }
            // The confirm button is interactable exactly when a deck is selected. Assigning the
            // value already held does nothing.
            set
            {
                if (currentDeckSelection != value)
                {
                    currentDeckSelection = value;
                    confirmButton.interactable = currentDeckSelection != null;
                }
            }
        }



        #region Initialization



        /// <summary>
        /// Awake does only the wiring that needs serialized references. Keep rewards wait for
        /// Initialize because they read the current game's map info.
        /// </summary>
        private void Awake()
        {
            InitializeNavigation();
            InitializeConfirm();
            InitializeDeckTreeButtons();
        }

        public void Initialize()
        {
            InitializeKeepRewards();
        }


        private void InitializeKeepRewards()
        {
            // Upgrade i, counting from 1, fills tree level i - 1, so treeLevels needs at least
            // KeepUpgrades.Count - 1 entries and upgrade 0 gets no level. For example, with 4
            // upgrades, levels 0 to 2 receive upgrades 1 to 3.
            for (int i = 1; i < Game.currentGame.currentMapInfo.KeepUpgrades.Count; i++)
            {
                RangeReward reward = Configurations._configs.buildings.GetBuildingVariant(BuildingType.Keep, Game.currentGame.currentMapInfo.KeepUpgrades[i].keepVariant).rangeReward;
                // The base keep range is subtracted so the level shows only the gain. For example,
                // a variant range of 7 with a base of 5 shows 2.
                reward.range -= Configurations._configs.buildings.KeepBuildingRange;

                treeLevels[i - 1].InitializeKeepReward(reward);
            }
        }

        private void InitializeConfirm()
        {
            // Without a confirm button, selectAndConfirm is forced off, and callers see this
            // through SelectAndConfirm.
            if (confirmButton == null)
            {
                selectAndConfirm = false;
                return;
            }
            confirmButton.gameObject.SetActive(selectAndConfirm);
        }

        private void InitializeDeckTreeButtons()
        {
            for (int i = 0; i < deckTreeButtons.Count; i++)
            {
                deckTreeButtons[i].Initialize(this);
            }
        }
        #endregion

        public void ShowTreePanel(bool show = true, bool showEffect = true)
        {
            // Acts only on a real change of visibility, so repeated calls with the same value do
            // nothing.
            if (isActive != show)
            {
                if (show)
                {
                    // Tier and deck states are refreshed before the content appears so buttons
                    // never show stale levels.
                    UpdateTierAndDecks();
                }

                // The no-effect path skips ActivateContent and both events, and it does not clear
                // the current selection.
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
                    CurrentDeckSelection = null;
                    onHideEvent?.Invoke();
                }
            }
        }

        public void ToggleDeckTree()
        {
            Gameplay.Game.currentGame.ToggleDeckTreePanel();
        }


        /// <summary>
        /// Computes the upgrade state and sends it to every tree level and deck button. If there is
        /// no next step, or it needs no higher player level, nextKeepLevel stays equal to the
        /// current level and no upgrade is offered. Example: current step keep 1 at player level 2,
        /// next step keep 2 at player level 3; if the threshold for level 3 is at most the player's
        /// points, nextKeepLevel becomes 2 and the method returns true.
        /// </summary>
        private bool UpdateTierAndDecks()
        {
            NetworkPlayer player = Game.currentGame.localPlayer;

            bool isUpgradeAvailable = false;
            KeepUpgradeStep currentTreeStep = player.GetCurrentKeepUpgradeStep();
            KeepUpgradeStep? nextTreeStep = player.GetNextKeepUpgradeStep();

            int currentKeepLevel = currentTreeStep.keepLevel;
            int nextKeepLevel = currentKeepLevel;
            if (nextTreeStep != null && currentTreeStep.playerLevel < ((KeepUpgradeStep)nextTreeStep).playerLevel)
            {
                // A current step with keep level 0 and player level 0 counts as purchasable
                // without checking points. Otherwise the player's points must reach the
                // speed-scaled threshold of the next step's player level.
                bool isCanBePurchased =
                    currentKeepLevel == 0 && currentTreeStep.playerLevel == 0
                    || GameHelper.GetDeckThreshholdForLevel(((KeepUpgradeStep)nextTreeStep).playerLevel, GameData.loadedData.gameSpeedPointsMultiplier) <= player.GetCurrentPoints();
                if (isCanBePurchased)
                {
                    nextKeepLevel = ((KeepUpgradeStep)nextTreeStep).keepLevel;
                    isUpgradeAvailable = true;
                }
            }

            for (int i = 0; i < treeLevels.Count; i++)
            {
                treeLevels[i].UpdateState(currentKeepLevel, nextKeepLevel);
            }
            for (int i = 0; i < deckTreeButtons.Count; i++)
            {
                deckTreeButtons[i].UpdateState(isUpgradeAvailable, currentKeepLevel, nextKeepLevel);
            }

            return isUpgradeAvailable;
        }


        #region Deck Events

        /// <summary>
        /// Acts on a CanvasGroup on this same object and does nothing when there is none.
        /// </summary>
        public void SetInteractable(bool interactable)
        {
            CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
            if (canvasGroup != null)
            {
                canvasGroup.interactable = interactable;
            }
        }

        public void SetDecksToNotInteractable()
        {
            for (int i = 0; i < deckTreeButtons.Count; i++)
            {
                deckTreeButtons[i].SetToNotInteractable();
            }
        }

        public void SetDeckChoice(List<DeckType> decks)
        {

        }

        /// <summary>
        /// The selection is cleared after confirming, which also makes the confirm button
        /// non-interactable again.
        /// </summary>
        public void ConfirmDeck()
        {
            if (CurrentDeckSelection == null)
            {
                return;
            }

            CurrentDeckSelection.Confirm();
            CurrentDeckSelection = null;
        }
        #endregion

        #region IState

        public void OnStateEnter()
        {
            // The camera is locked only if a gamepad is in use at entry. Later device switches are
            // handled by OnControlsChangedWhileActive.
            if (Gameplay.PlayerInput.IsGamepad)
            {
                HexMapCamera._hexMapCamera.LockCamera();
            }
            Gameplay.PlayerInput.onControlsChanged += OnControlsChangedWhileActive;

            // In gamepad mode, focus moves to the first interactable deck, unless it already sits
            // on firstSelected.
            if (SelectionManager.Mode == SelectionMode.Gamepad && SelectionManager.Selection != firstSelected)
            {
                SelectionManager.Selection = GetFirstSelection();
            }
        }

        public void OnStateUpdate()
        {
            restrictedNavigation?.OnUpdate();
        }

        /// <summary>
        /// Undoes OnStateEnter: the control-change handler is removed, and the camera is unlocked
        /// only if a gamepad is current at exit.
        /// </summary>
        public void OnstateExit()
        {
            if (Gameplay.PlayerInput.IsGamepad)
            {
                HexMapCamera._hexMapCamera.UnlockCamera();
            }
            Gameplay.PlayerInput.onControlsChanged -= OnControlsChangedWhileActive;
        }


        private void InitializeNavigation()
        {
            // Since && binds tighter than ||, this returns when neither custom mode is on or when
            // navigation is already built.
            if (!useCustomAutoNavigation && !useCustomExplicitNavigation || restrictedNavigation != null) return;

            List<UnityEngine.UI.Selectable> elements = new List<UnityEngine.UI.Selectable>();
            for (int i = 0; i < deckTreeButtons.Count; i++)
            {
                if (deckTreeButtons[i] == null) continue;

                UnityEngine.UI.Selectable selectable = deckTreeButtons[i].GetComponent<UnityEngine.UI.Selectable>();
                if (selectable == null) continue;

                elements.Add(selectable);
            }

            for (int i = 0; i < additionalSelectables.Length; i++)
            {
                if (additionalSelectables[i] == null) continue;

                elements.Add(additionalSelectables[i]);
            }

            // Deck buttons come first and the additional selectables after them, and null entries
            // are skipped.
            restrictedNavigation = new CustomNavigation(uiNavigationReference, selectionCooldown, elements.ToArray(), useCustomAutoNavigation);
        }


        /// <summary>
        /// Keeps the camera lock in step with the active device while the panel state is active.
        /// </summary>
        private void OnControlsChangedWhileActive(string device)
        {
            if (Gameplay.PlayerInput.IsGamepad)
            {
                HexMapCamera._hexMapCamera.LockCamera();
            }
            else
            {
                HexMapCamera._hexMapCamera.UnlockCamera();
            }
        }

        #endregion


        /// <summary>
        /// Picks the first interactable deck button in list order. If there is none it falls back
        /// to the confirm button, and then to the base panel's choice.
        /// </summary>
        public override GameObject GetFirstSelection()
        {
            for (int i = 0; i < deckTreeButtons.Count; i++)
            {
                UnityEngine.UI.Selectable button = deckTreeButtons[i].GetComponent<UnityEngine.UI.Selectable>();
                if (button != null && button.IsInteractable())
                {
                    return button.gameObject;
                }
            }

            if (confirmButton != null)
            {
                return confirmButton.gameObject;
            }

            return base.GetFirstSelection();
        }
    }
}
