/*
 * Runs the glossary side panel, which has a tab bar and three content sub-panels (merged
 * buildings, decks and hints), and drives it from directional input. Initialize must run first: it
 * hooks each sub-panel's activation so the panel can track the open content and its heading, and
 * it defers one more merged-buildings setup step until game initialization completes. Select opens
 * the panel on left input, closes it on right input and steps through entries on vertical input.
 * SelectTabs moves focus between the tab buttons and the open content. While selected, the panel
 * clears the SelectionManager's navigation and submit handlers and listens to its selection
 * changes. Deselect restores those defaults, either on close or after an idle timer runs out.
 */
using MyBox;
using System.Collections;
using System.Collections.Generic;
using TerraScape.Gameplay;
using TerraScape.Loca;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TerraScape.UI
{
    public class GlossaryPanel : Panel
    {
        [SerializeField]
        private TMPLocalization glossaryHeading;
        [SerializeField]
        private GlossaryMergedBuildingsPanel mergedBuildingsPanel;
        [SerializeField]
        private GlossaryDecksPanel decksPanel;
        [SerializeField]
        private GlossaryHintsPanel hintsPanel;
        [SerializeField]
        private Button mergedBuildingButton;
        [SerializeField]
        private Button decksButton;
        [SerializeField]
        private Button hintsButton;
        [SerializeField]
        private TabBar tabBar;

        /// <summary>
        /// Seconds without navigation input before the timed deselect fires. MyBox's
        /// ConditionalField shows this in the inspector only when timedDeselect is enabled.
        /// </summary>
        [SerializeField][ConditionalField(nameof(timedDeselect))]
        private float deselectDuration = 1f;

        [SerializeField]
        private bool timedDeselect = false;
        /// <summary>
        /// OnBack closes the panel only when this is true, while OnClose always closes it.
        /// </summary>
        [SerializeField]
        private bool allowBackButton = true;

        /// <summary>
        /// True from SetSelected or SelectTabs until Deselect. While true, this panel owns
        /// navigation and is subscribed to SelectionManager.OnSelectionChanged, and the isSelected
        /// checks keep that subscription from being added twice.
        /// </summary>
        private bool isSelected = false;
        /// <summary>
        /// Exit flag for DeselectRoutine's loop. Deselect resets it so a later routine can run
        /// again.
        /// </summary>
        private bool deselect = false;
        /// <summary>
        /// Seconds since the last navigation input. Each input handler sets it back to 0 to
        /// postpone the timed deselect.
        /// </summary>
        private float deselectTimer;
        /// <summary>
        /// Handle to the running DeselectRoutine so Deselect can stop it. It is null when no
        /// routine is tracked.
        /// </summary>
        private Coroutine deselectRoutine = null;
        /// <summary>
        /// Content sub-panel that was last activated. Null means focus is on the tab buttons, not
        /// on entries.
        /// </summary>
        private Panel currentSubPanel;
        /// <summary>
        /// Entry inside the content that was last selected. Null makes the next entry lookup return
        /// the sub-panel's first selection.
        /// </summary>
        private GameObject lastSubPanelSelection;

        public bool IsSelected => isSelected;

        public override void Start()
        {
            base.Start();
        }

        /// <summary>
        /// Removes the sub-panel callbacks and the game-initialization handler so neither calls
        /// into this destroyed panel. Game.currentGame must still exist at this point.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (decksPanel != null)
                decksPanel.DeleteCallbacks();

            if (mergedBuildingsPanel != null)
                mergedBuildingsPanel.DeleteCallbacks();

            if (hintsPanel != null)
                hintsPanel.DeleteCallbacks();

            Game.currentGame.onGameInitializationComplete -= LaterInit;

            StopAllCoroutines();
        }

        /// <summary>
        /// Each sub-panel's onActivated handler updates the heading to that sub-panel's loca id and
        /// records it as the current content through OnActivateContent.
        /// </summary>
        public void Initialize()
        {
            if (mergedBuildingsPanel != null)
            {
                mergedBuildingsPanel.Initialize();
                mergedBuildingsPanel.onActivated += () =>
                {
                    SetGlossaryHeading(mergedBuildingsPanel.headingLocaId);
                    OnActivateContent(mergedBuildingsPanel);
                };
            }
            

            if (decksPanel != null)
            {
                decksPanel.Initialize();
                decksPanel.onActivated += () =>
                {
                    SetGlossaryHeading(decksPanel.headingLocaId);
                    OnActivateContent(decksPanel);
                };
            }

            if (hintsPanel != null)
            {
                hintsPanel.onActivated += () =>
                {
                    SetGlossaryHeading(hintsPanel.headingLocaId);
                    OnActivateContent(hintsPanel);
                };
            }

            // Removing the handler before adding it keeps a repeated Initialize from registering
            // LaterInit twice.
            Game.currentGame.onGameInitializationComplete -= LaterInit;
            Game.currentGame.onGameInitializationComplete += LaterInit;
        }

        private void LaterInit()
        {
            StartCoroutine(VeryLateInit());
        }

        /// <summary>
        /// Yielding null puts mergedBuildingsPanel.VeryLateInit one frame after game initialization
        /// completes.
        /// </summary>
        private IEnumerator VeryLateInit()
        {
            yield return null;
            mergedBuildingsPanel.VeryLateInit();
        }

        /// <summary>
        /// Runs only while selected. If selection mode is None or the top UI panel is no longer a
        /// GlossaryPanel, the panel gives up control. With content open, it records the new
        /// selection and resets the idle timer. With focus on a tab button, it only resets the
        /// timer.
        /// </summary>
        private void SelectionManager_OnSelectionChanged(GameObject selection)
        {
            //check wether the last active panel is still a glossary panel (which should be this one) if not deselect
            if (SelectionManager.Mode == SelectionMode.None || UiManager.IsLastActivePanelOfType<GlossaryPanel>() == false)
            {
                Deselect();
                return;
            }


            //if content active
            if (currentSubPanel != null)
            {
                Button button = selection.GetComponent<Button>();
                // Invoking onClick here means that moving onto a content entry acts like clicking
                // it. Selections without a Button are skipped.
                button?.onClick?.Invoke();
                lastSubPanelSelection = selection;
                deselectTimer = 0;
                return;
            }

            //if a tab button selected
            if (selection == mergedBuildingButton.gameObject || selection == decksButton.gameObject || selection == hintsButton.gameObject)
            {
                deselectTimer = 0;
                return;
            }
        }


        public void SetGlossaryHeading(string locaId)
        {
            glossaryHeading.SetLoca(locaId);
        }

        /// <summary>
        /// Called from the sub-panel activation callbacks. Besides recording the content, it clears
        /// the highlight on the merged-buildings tab.
        /// </summary>
        private void OnActivateContent(Panel panel)
        {
            currentSubPanel = panel;
            mergedBuildingsPanel.SetTabHighlight(false);
        }

        #region Button Methods    

        /// <summary>
        /// Opens the panel's content when it is inactive and closes it otherwise.
        /// </summary>
        public void TogglePanel()
        {
            if (isActive)
                ActivateContent(false, null, true);
            else
                ActivateContent(true, null, true);
        }

        /// <summary>
        /// Returns early when CanOpen is false. Vertical handling runs before horizontal handling.
        /// For example, dir (1,0) on an open panel first re-resolves the entry (y is 0, so the last
        /// or first entry is chosen), and then CloseShortcut closes the panel.
        /// </summary>
        public void Select(Vector2 dir)
        {
            if (!CanOpen())
                return;

            VerticalSelection(ref dir);
            HorizontalSelection(ref dir);
        }

        /// <summary>
        /// Clearing SelectionManager's navigation and submit handlers hands directional input to
        /// this panel. It also adopts any tab the user clicked as the current content, subscribes
        /// to selection changes, and starts the idle timer only when timedDeselect is set.
        /// </summary>
        private void SetSelected()
        {
            SelectionManager.SetNavigation(null);
            SelectionManager.SetSubmit(null);

            // update current sub panel after clicking on a tab buttom
            if (tabBar.CurrentTabButton != null && tabBar.CurrentTabButton.TabPanel != currentSubPanel)
            {
                currentSubPanel = tabBar.CurrentTabButton.TabPanel;
            }

            SelectionManager.OnSelectionChanged += SelectionManager_OnSelectionChanged;
            isSelected = true;

            if (timedDeselect)
                deselectRoutine = StartCoroutine(DeselectRoutine());
        }

        private void HorizontalSelection(ref Vector2 dir)
        {
            OpenShortcut(ref dir);            
            CloseShortcut(ref dir);
        }

        private void VerticalSelection(ref Vector2 dir)
        {
            if (isActive)
            {
                if (!isSelected)
                {
                    SetSelected();
                }
                GameObject entrySelection = GetEntrySelection(dir);
                if (entrySelection != null)
                {
                    lastSubPanelSelection = entrySelection;
                    SelectionManager.Selection = entrySelection;
                }
            }
        }

        /// <summary>
        /// Left input (x &lt; 0) on a closed panel takes selection, opens the start tab, and pushes
        /// this panel onto the UiManager active list when it is not already on top and
        /// registerAsActive is set.
        /// </summary>
        private void OpenShortcut(ref Vector2 dir)
        {
            if (dir.x < 0 && isActive == false)
            {
                if (!isSelected)
                {
                    SetSelected();
                }
                //activate start tab
                ActivateContent(true, null, true);
                if (!UiManager.IsLastActivePanelOfType<GlossaryPanel>() && registerAsActive == true)
                {
                    UiManager.AddActivePanel(gameObject);
                }
            }
        }

        /// <summary>
        /// Right input (x &gt; 0) on an open panel closes and deselects it. It then removes the
        /// panel from the UiManager list if it is still the top entry and
        /// unregisterAsActiveOnDisable is set.
        /// </summary>
        private void CloseShortcut(ref Vector2 dir)
        {
            if (dir.x > 0 && isActive == true)
            {
                CloseAndDeselect();
                if (UiManager.IsLastActivePanelOfType<GlossaryPanel>() && unregisterAsActiveOnDisable == true)
                {
                    UiManager.RemoveActivePanel(gameObject);
                }
            }
        }

        /// <summary>
        /// When not yet selected, the first call only takes control and starts the idle timer,
        /// without moving focus. Later calls work as follows. Right input leaves open content for
        /// its tab button. Left input on a tab selects that tab in the tab bar. Any other input
        /// moves vertically through GetSelection. Every handled call resets the idle timer.
        /// </summary>
        public void SelectTabs(Vector2 dir)
        {
            if (!CanOpen())
                return;

            if (isSelected)
            {
                if (dir.x > 0 && IsContentActive())
                {
                    Panel subPanel = currentSubPanel;
                    currentSubPanel = null;
                    lastSubPanelSelection = null;
                    // Precondition: currentSubPanel must be one of the three sub-panels, because
                    // GetButtonByPanel returns null otherwise. currentSubPanel is cleared first,
                    // so GetSelection takes its tab branch and returns the passed button
                    // unchanged.
                    SelectionManager.Selection = GetSelection(Vector2.zero, GetButtonByPanel(subPanel).gameObject);
                    tabBar.DeselectAllTabButtons();
                }
                else if (dir.x < 0 && !IsContentActive() && SelectionManager.Selection != null)
                {
                    tabBar.SelectTabButton(SelectionManager.Selection.GetComponent<TabButton>());
                }             
                else
                {
                    GameObject selection = GetSelection(dir);
                    if (selection != null)
                        SelectionManager.Selection = selection;
                }

                deselectTimer = 0;
            }
            else
            {
                SelectionManager.SetNavigation(null);
                SelectionManager.SetSubmit(null);

                if (!UiManager.IsLastActivePanelOfType<GlossaryPanel>())
                {
                    UiManager.AddActivePanel(gameObject);
                }

                SelectionManager.OnSelectionChanged += SelectionManager_OnSelectionChanged;
                isSelected = true;

                deselectRoutine = StartCoroutine(DeselectRoutine());
            }
        }

        /// <summary>
        /// Content branch: if no entry has been selected yet, it returns the first selection.
        /// Otherwise it returns the configured up or down neighbour of the last entry, falling back
        /// to that entry itself. Tab branch: an explicit selection wins. An empty or non-Selectable
        /// current selection falls back to the merged-buildings button. Otherwise it returns the up
        /// or down neighbour. Example: dir (0,1) on a tab whose selectOnUp is set returns that tab.
        /// It returns null when there is no neighbour or dir.y is 0, and callers then keep the
        /// current selection.
        /// </summary>
        private GameObject GetSelection(Vector2 dir, GameObject selection = null)
        {
            bool up = dir.y > 0;
            bool down = dir.y < 0;

            //if content tabs are active
            if (IsContentActive())
            {
                //if nothing previously selected use first selection
                if (lastSubPanelSelection == null)
                    return currentSubPanel.GetFirstSelection();

                //otherwise use next selection
                UnityEngine.UI.Selectable gameObject = lastSubPanelSelection.GetComponent<UnityEngine.UI.Selectable>();
                if (up)
                {
                    if (gameObject.navigation.selectOnUp != null)
                        return gameObject.navigation.selectOnUp.gameObject;
                }
                if (down)
                {
                    if (gameObject.navigation.selectOnDown != null)
                        return gameObject.navigation.selectOnDown.gameObject;
                }

                //otherwhise reselect last selection
                return lastSubPanelSelection;
            }

            //if main tab buttons are active
            else
            {
                if (selection != null)
                {
                    return selection;
                }                

                if (SelectionManager.Selection == null)
                {
                    return mergedBuildingButton.gameObject;
                }

                UnityEngine.UI.Selectable selectable = SelectionManager.Selection.GetComponent<UnityEngine.UI.Selectable>();

                if (selectable == null)
                {
                    return mergedBuildingButton.gameObject;
                }

                if (up)
                {
                    if (selectable.navigation.selectOnUp != null)
                        return selectable.navigation.selectOnUp.gameObject;
                }
                if (down)
                {
                    if (selectable.navigation.selectOnDown != null)
                        return selectable.navigation.selectOnDown.gameObject;
                }
            }

            return null;
        }

        /// <summary>
        /// Same content lookup as GetSelection, but it returns null whenever no content is active,
        /// with no fallback to a tab button.
        /// </summary>
        private GameObject GetEntrySelection(Vector2 dir)
        {
            if (IsContentActive())
            {
                bool up = dir.y > 0;
                bool down = dir.y < 0;

                //if nothing previously selected use first selection
                if (lastSubPanelSelection == null)
                    return currentSubPanel.GetFirstSelection();

                //otherwise use next selection
                UnityEngine.UI.Selectable gameObject = lastSubPanelSelection.GetComponent<UnityEngine.UI.Selectable>();
                if (up)
                {
                    if (gameObject.navigation.selectOnUp != null)
                        return gameObject.navigation.selectOnUp.gameObject;
                }
                if (down)
                {
                    if (gameObject.navigation.selectOnDown != null)
                        return gameObject.navigation.selectOnDown.gameObject;
                }

                //otherwhise reselect last selection
                return lastSubPanelSelection;
            }

            //if not active no entry selection
            return null;
        }

        /// <summary>
        /// Clearing the content state before Deselect makes the next opening start at the
        /// sub-panel's first entry.
        /// </summary>
        public void CloseAndDeselect()
        {
            currentSubPanel = null;
            lastSubPanelSelection = null;
            Deselect();
            ActivateContent(false, null, true);            
        }

        /// <summary>
        /// Undoes SetSelected and SelectTabs: it unsubscribes, stops the idle timer, restores the
        /// default submit and navigation handlers, and removes this panel from UiManager's active
        /// list.
        /// </summary>
        public void Deselect()
        {
            SelectionManager.OnSelectionChanged -= SelectionManager_OnSelectionChanged;
            StopDeselectRoutine();
            SelectionManager.SetToDefaultSubmit();
            SelectionManager.SetToDefaultNavigation();
            UiManager.RemoveActivePanel(gameObject);
            deselectTimer = 0;
            deselect = false;
            isSelected = false;
        }

        private void StopDeselectRoutine()
        {
            if (deselectRoutine != null)
                StopCoroutine(deselectRoutine);
        }

        /// <summary>
        /// Adds Time.deltaTime every frame. Once the timer reaches deselectDuration, it sets the
        /// flag, yields one more frame, and deselects. Example: with duration 1 at 60 frames per
        /// second, it fires after about 60 frames without input, since input resets the timer.
        /// </summary>
        private IEnumerator DeselectRoutine()
        {
            while (deselect == false)
            {
                deselectTimer += Time.deltaTime;

                if (deselectTimer >= deselectDuration)
                {
                    deselect = true;
                }
                yield return null;
            }
            deselectTimer = 0;
            // Nulling the handle before Deselect keeps StopDeselectRoutine from stopping the
            // coroutine that is currently running this call.
            deselectRoutine = null;
            Deselect();
        }

        /// <summary>
        /// Content counts as active only when a sub-panel is recorded and that sub-panel is itself
        /// active.
        /// </summary>
        private bool IsContentActive()
        {
            if (currentSubPanel != null && currentSubPanel.isActive)
                return true;

            return false;
        }

        /// <summary>
        /// Maps a sub-panel to its tab button. It returns null for any other panel or for a missing
        /// sub-panel.
        /// </summary>
        private Button GetButtonByPanel(Panel panel)
        {
            if (mergedBuildingsPanel != null && panel == mergedBuildingsPanel)
                return mergedBuildingButton;
            if (decksPanel != null && panel == decksPanel)
                return decksButton;
            if (hintsPanel != null && panel == hintsPanel)
                return hintsButton;

            return null;
        }

        /// <summary>
        /// Returns null when no content is open. Otherwise it returns the last selected entry or
        /// the content's first selection.
        /// </summary>
        public override GameObject GetFirstSelection()
        {
            return GetEntrySelection(Vector2.zero);
        }

        public override void OnBack()
        {
            if(allowBackButton)
                CloseAndDeselect();
        }

        public override void OnClose()
        {
            CloseAndDeselect();
        }

        #endregion
    }
}
