/*
 * Keeps one current TabButton out of a list and shows that button's panel, driven by button
 * clicks, panel-disabled events and, optionally, next/previous tab input actions. Assigning
 * CurrentTabButton also hides, disables or dims a set of other objects while any tab is current
 * and restores them when none is. Awake wires the button events, may select the first button, and
 * settles allowShortcuts before OnEnable and OnDisable use it to subscribe and unsubscribe input
 * handlers. A switch either updates every button at once or waits for the old panel's hide
 * callback before showing the new one.
 */
using System;
using System.Collections.Generic;
using TerraScape.Gameplay;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using PlayerInput = TerraScape.Gameplay.PlayerInput;

namespace TerraScape.UI
{
    /// <summary>
    /// Used to switch between different panels via clicking on buttons.
    /// </summary>
    public class TabBar : MonoBehaviour
    {
        [Header("Tab Bar")]
        [SerializeField] bool autoActivateFirst = true;
        /// <summary>
        /// When true and a tab is current, the new tab's content is shown only from the callback
        /// handed to the old tab's SelectAndShow.
        /// </summary>
        [SerializeField] bool waitForContentDeactivationAnimation = false;
        [SerializeField] List<TabButton> tabButtons = default;
        /// <summary>
        /// When true, selecting the current tab again clears the selection so no tab is current.
        /// </summary>
        [SerializeField] bool togglePanels = default;
        /// <summary>
        /// Awake clears this when no registered active parent Panel is found, so OnEnable and
        /// OnDisable skip the input subscriptions.
        /// </summary>
        [SerializeField, Tooltip("Allows the use of shortcuts to navigate the tabs.")]  bool allowShortcuts = default; 

        [Header("Do stuff if any panel is active")]
        [SerializeField] GameObject[] deactivateIfAnyPanelIsActive = default;
        [SerializeField] Panel[] deactivatePanelsIfAnyPanelIsActive = default;

        [SerializeField, Tooltip("Is applied to elements in makeTransparentAndNoninteractableIfAnyPanelIsActive")] float alphaIfAnyPanelIsActive = 0.33f;
        [SerializeField] CanvasGroup[] makeTransparentAndNoninteractableIfAnyPanelIsActive = default;

        /// <summary>
        /// Passed to UiManager.IsLastPanel so shortcuts and gamepad reselection act only while this
        /// bar's panel is the last one; stays null when shortcuts are off.
        /// </summary>
        private GameObject parentPanel;

        /// <summary>
        /// Control scheme seen last, compared in OnControlsChanged to detect a real switch.
        /// </summary>
        private string lastDevice = string.Empty;

        /// <summary>
        /// The first listed button, or null when the list is null or empty.
        /// </summary>
        private TabButton defaultTabButton => tabButtons != null && tabButtons.Count > 0 ? tabButtons[0] : null;

        public event Action<TabButton> onCurrentTabButtonChanged;

        private TabButton currentTabButton;

        public TabButton CurrentTabButton
        {
            get => currentTabButton;

            private set
            {
                // Side effects run only on a real change, so assigning the same value again does
                // nothing.
                if (currentTabButton != value)
                {
                    currentTabButton = value;

                    // With the defaults, selecting any tab while none was current deactivates
                    // these objects, turns those panels' content off and sets the canvas groups
                    // non-interactable at alpha 0.33; clearing to null reverses all three with
                    // alpha 1.
                    if (deactivateIfAnyPanelIsActive != null)
                    {
                        for (int i = 0; i < deactivateIfAnyPanelIsActive.Length; i++)
                        {
                            deactivateIfAnyPanelIsActive[i].SetActive(currentTabButton == null);
                        }
                    }

                    if (deactivatePanelsIfAnyPanelIsActive != null)
                    {
                        for (int i = 0; i < deactivatePanelsIfAnyPanelIsActive.Length; i++)
                        {
                            deactivatePanelsIfAnyPanelIsActive[i].ActivateContent(currentTabButton == null);
                        }
                    }

                    if (makeTransparentAndNoninteractableIfAnyPanelIsActive != null)
                    {
                        for (int i = 0; i < makeTransparentAndNoninteractableIfAnyPanelIsActive.Length; i++)
                        {
                            makeTransparentAndNoninteractableIfAnyPanelIsActive[i].interactable = currentTabButton == null;
                            makeTransparentAndNoninteractableIfAnyPanelIsActive[i].alpha = currentTabButton != null ? alphaIfAnyPanelIsActive : 1f;
                        }
                    }
                }
            }
        }

        private void Awake()
        {
            InitializeDefault();
            // Must run before InitializeOverlay, which reads allowShortcuts after this call may
            // have cleared it.
            InitializeShortcuts();
            InitializeOverlay();
        }

        private void OnEnable() 
        {
            // Awake runs before OnEnable, so this flag already reflects the parent panel check.
            if (allowShortcuts)
            {
                PlayerInput.NextTabActionReference.action.performed += SetNextTab;
                PlayerInput.PreviousTabActionReference.action.performed += SetPreviousTab; 
                // Seeded with the current scheme so the next change is compared against it.
                lastDevice = PlayerInput.CurrentControlScheme;
                PlayerInput.onControlsChanged += OnControlsChanged;
            }
        }

        private void OnDisable() 
        {
            if (allowShortcuts)
            {
                if (PlayerInput.NextTabActionReference != null)
                {
                    PlayerInput.NextTabActionReference.action.performed -= SetNextTab;
                }

                if (PlayerInput.PreviousTabActionReference != null)
                {
                    PlayerInput.PreviousTabActionReference.action.performed -= SetPreviousTab; 
                }

                PlayerInput.onControlsChanged -= OnControlsChanged;
            }
        }


        private void InitializeDefault()
        {
            foreach (TabButton button in tabButtons)
            {
                // Removing before adding keeps a single subscription even if a button is wired
                // twice.
                button.onclickEvent -= SelectTabButton;
                button.onclickEvent += SelectTabButton;

                button.onPanelDisabled -= DeselectTabButton;
                button.onPanelDisabled += DeselectTabButton;
            }

            // Select default
            if (CurrentTabButton == null && autoActivateFirst && defaultTabButton != null)
            {
                SelectTabButton(defaultTabButton);
            }
        }

        private void InitializeOverlay()
        {
            if (allowShortcuts)
            {
                // At this point lastDevice is still string.Empty, so a null device counts as a
                // change and, on a gamepad with a current tab whose panel is last, the first
                // element gets focus; lastDevice then becomes null until OnEnable reseeds it.
                OnControlsChanged(null);
            }
        }

        private void InitializeShortcuts()
        {
            if (allowShortcuts)
            {
                // Local variable that shadows the field; the field is set only when the parent
                // panel qualifies.
                var parentPanel = GetComponentInParent<Panel>();
                if (parentPanel != null && parentPanel.IsRegisteredAsActivePanel)
                {
                    this.parentPanel = parentPanel.gameObject;
                }
                else
                {
                    // The event registration below still runs in this call even after shortcuts
                    // are turned off.
                    allowShortcuts = false;
                }

                // Register Events
                if (GameManager._gameManager == null)
                {
                    GameManager.onInitializationComplete += OnInitializationComplete;
                }
                else
                {
                    InitializeTabActions();
                }
            }
        }

        private void OnInitializationComplete(GameManager gameManager)
        {
            // Unsubscribed first so the deferred setup runs once.
            GameManager.onInitializationComplete -= OnInitializationComplete;
            InitializeTabActions();
        }

        private void InitializeTabActions()
        {
            for (int i = 0; i < tabButtons.Count; i++)
            {
                // Every existing button gets this call; AddTabButton applies the same to buttons
                // added later while shortcuts are allowed.
                tabButtons[i].SetNavigationState(false);
            }
        }


        public void AddTabButton(TabButton tabButton)
        {
            // Appended buttons come last in next/previous cycling order.
            tabButtons.Add(tabButton);

            tabButton.onclickEvent -= SelectTabButton;
            tabButton.onclickEvent += SelectTabButton;

            tabButton.onPanelDisabled -= DeselectTabButton;
            tabButton.onPanelDisabled += DeselectTabButton;

            if (allowShortcuts)
            {
                tabButton.SetNavigationState(false);
            }
        }

        private void OnControlsChanged(string device)
        {
            // Focus moves only when a gamepad is in use, the scheme actually changed, a tab is
            // current and this bar's panel is the last one.
            if (PlayerInput.IsGamepad && device != lastDevice && CurrentTabButton != null && UiManager.IsLastPanel(parentPanel))
            {
                SetFirstSelected();
            }
            lastDevice = device;
        }

        /// <summary>
        /// Use to select TabButton via it's GameObject
        /// </summary>
        /// <param name="buttonObject"></param>
        public void SelectTabButton(GameObject buttonObject)
        {
            // Objects without a TabButton are ignored.
            TabButton button = buttonObject.GetComponent<TabButton>();
            if (button != null)
            {
                SelectTabButton(button);
            }
        }

        public void SelectTabButton(TabButton tabButton)
        {
            bool toggle = false;
            // Apply togglePanels
            if (togglePanels && CurrentTabButton == tabButton)
            {
                tabButton = null;
                toggle = true;
            }

            // Early exit if the currently selected tabButton is the same as the new one
            if (CurrentTabButton == tabButton)
            {
                // Covers reselecting the current tab without toggling, and a null request while
                // nothing is current.
                return;
            }

            // If we wait for the panel to disable (animation), we initialize the new one in a callback.
            if (waitForContentDeactivationAnimation && CurrentTabButton != null)
            {
                // The old tab hides first and the new one shows from its callback, yet the new
                // button is marked and CurrentTabButton and the event are updated right away,
                // before the animation ends.
                CurrentTabButton.SelectAndShow(false, toggle, () =>
                {
                    if (tabButton != null)
                    {
                        tabButton.SelectAndShow(true);
                    }
                });

                if (tabButton != null)
                {
                    tabButton.Select(!toggle);
                }

                CurrentTabButton = tabButton;
                onCurrentTabButtonChanged?.Invoke(CurrentTabButton);
            }
            // If we chose to not wait, just set everything without callbacks.
            else
            {
                // Also taken when nothing was current; every button is updated and only the chosen
                // one, if any, is shown.
                CurrentTabButton = tabButton;
                foreach (TabButton button in tabButtons)
                {
                    button.SelectAndShow(button == tabButton, toggle);
                }
                onCurrentTabButtonChanged?.Invoke(CurrentTabButton);
            }
        }

        public void DeselectTabButton(TabButton tabButton)
        {
            // Clears the current tab only if it matches, but the given button is always hidden and
            // the event always fires.
            if (CurrentTabButton == tabButton)
            {
                CurrentTabButton = null;
            }

            tabButton.SelectAndShow(false);
            onCurrentTabButtonChanged?.Invoke(CurrentTabButton);
        }

        public void DeselectAllTabButtons()
        {
            foreach (TabButton tabButton in tabButtons)
            {
                // The second argument is true only for the button that was current.
                tabButton.SelectAndShow(false, CurrentTabButton == tabButton);
            }

            CurrentTabButton = null;
            onCurrentTabButtonChanged?.Invoke(null);
        }

        /// <summary>
        /// Returns -1 if the given tabButton is not present in the tabButtons array.
        /// </summary>
        /// <param name="tabButton"></param>
        /// <returns></returns>
        private int FindCurrentTabIndex(TabButton tabButton)
        {
            for (int i = 0; i < tabButtons.Count; i++)
            {
                if (tabButtons[i] == tabButton)
                {
                    return i;
                }
            }

            return -1;
        }

        private void SetNextTab(InputAction.CallbackContext obj)
        {
            // Shortcut input is ignored unless this bar's panel is the last one.
            if (!UiManager.IsLastPanel(parentPanel)) { return; }

            int currentTabIndex = FindCurrentTabIndex(CurrentTabButton);
            int nextTabIndex = GetNextTabIndex(currentTabIndex);

            SetTab(currentTabIndex, nextTabIndex);
        }

        private void SetPreviousTab(InputAction.CallbackContext obj)
        {
            if (!UiManager.IsLastPanel(parentPanel)) { return; }

            int currentTabIndex = FindCurrentTabIndex(CurrentTabButton);
            int nextTabIndex = GetPreviousTabIndex(currentTabIndex);

            SetTab(currentTabIndex, nextTabIndex);
        }

        private void SetTab(int currentTabIndex, int nextTabIndex)
        {
            // If no tab is selected, switch to the default
            if (currentTabIndex < 0)
            {
                SelectTabButton(defaultTabButton);
            }

            // If some tab is selected, switch to the next one.
            else
            {
                SelectTabButton(tabButtons[nextTabIndex]);
            }

            // The selection can end up null, e.g. a single-tab list with togglePanels on: next of
            // index 0 is 0, which toggles that tab off, so no focus is moved.
            if (CurrentTabButton != null)
            {
                SetFirstSelected();
            }
        }

        private void SetFirstSelected() 
        {
            // Moves UI focus to the shown panel's first element and records it with UiManager as
            // that panel's selection.
            GameObject firstSelection = CurrentTabButton.TabPanel.GetFirstSelection();
            SelectionManager.Selection = firstSelection;
            UiManager.SetLastPanelSelection(firstSelection);
        }

        private int GetNextTabIndex(int currentTabIndex)
        {
            // Wraps to the start: with 3 tabs, index 2 gives 0; -1 gives 0.
            if (currentTabIndex + 1 < tabButtons.Count)
            {
                return currentTabIndex + 1;
            }
            else
            {
                return 0;
            }
        }

        private int GetPreviousTabIndex(int currentTabIndex)
        {
            // Wraps to the end: with 3 tabs, index 0 gives 2.
            if (currentTabIndex - 1 >= 0)
            {
                return currentTabIndex - 1;
            }
            else
            {
                return tabButtons.Count - 1;
            }
        }
    }


}
