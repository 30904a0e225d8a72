/*
 * Tracks open UI panels as an ordered list whose last entry is the focused one. Only that entry
 * gets per-frame state updates, back input and selection tracking, while earlier entries can be
 * covered by a NavigationBlocker component. Callers open and close panels through static wrappers
 * that forward to the current scene instance and do nothing when it is absent. Adding a panel
 * exits the previous top's state, stores the new panel's first selection and enters its state.
 * Removing the top reverses this and restores the stored selection of the panel below. A separate
 * type-keyed table holds one registered Panel per concrete type for lookup, and destroyed entries
 * are pruned when persistent initialization completes.
 */
using System;
using System.Collections.Generic;
using MyBox;
using TerraScape.Gameplay;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.UI
{
    public class UiManager : MonoBehaviour
    {
        #region Static Fields
        /// <summary>
        /// Set by Awake, so the latest manager to wake replaces any earlier one. The static
        /// wrappers return a default value instead of forwarding when it is null.
        /// </summary>
        private static UiManager instance;
        #endregion

        #region Properties
        public static bool Exists => instance != null;
        #endregion

        #region Unity Event Functions
        /// <summary>
        /// Subscribes to selection changes so the top panel remembers what the user selected, and
        /// to persistent initialization so dead panel references get pruned.
        /// OnInitializationComplete fires last, after the instance is set, so its listeners can
        /// already use the static API.
        /// </summary>
        private void Awake()
        {
            instance = this;
            SelectionManager.OnSelectionChanged += OnSelectionChanged;
            GameManager.onPersistentInitializationComplete += CleanUp;
            OnInitializationComplete?.Invoke();
        }

        /// <summary>
        /// Only the top panel's IUiPanelState receives OnStateUpdate each frame; covered panels
        /// stay idle.
        /// </summary>
        private void Update()
        {
            if (activePanels.Count == 0)
            {
                return;
            }

            // Just the last Panel is active.
            activePanels[activePanels.Count - 1].UpdateState();
        }

        /// <summary>
        /// Unsubscribes the same handlers Awake added, so the static events hold no delegate
        /// pointing at this destroyed manager.
        /// </summary>
        private void OnDestroy()
        {
            GameManager.onPersistentInitializationComplete -= CleanUp;
            SelectionManager.OnSelectionChanged -= OnSelectionChanged;
        }
        #endregion

        #region ResetGame
        /// <summary>
        /// Runs when GameManager reports persistent initialization complete. It re-enables back
        /// handling and drops table entries whose Panel was destroyed; Unity's overloaded equality
        /// makes destroyed objects compare equal to null. Keys are gathered first because removing
        /// from a Dictionary while enumerating it throws.
        /// </summary>
        private void CleanUp()
        {
            isBackActive = true;

            // Cleaning up the strange references to Panels.
            List<Type> destroyedPanels = new List<Type>();
            foreach (KeyValuePair<Type, Panel> kvp in panelsTable)
            {
                if (kvp.Value == null)
                {
                    destroyedPanels.Add(kvp.Key);
                }
            }

            foreach (Type type in destroyedPanels)
            {
                panelsTable.Remove(type);
            }
        }
        #endregion

        #region Input
        /// <summary>
        /// Input System callback. It is ignored while back is disabled or no panel is open.
        /// Otherwise it acts only on the top panel, checking for a focused gamepad input field
        /// first, then the keyboard Esc menu case, then handing off to an IBackHandler.
        /// </summary>
        public static void OnBack(UnityEngine.InputSystem.InputAction.CallbackContext context)
        {
            if (!instance.isBackActive || instance.activePanels.Count == 0)
            {
                return;
            }

            // This can return null after the last panel is already removed after pressing back before the animation finishes.
            ActivePanel? activePanel = instance.GetLastPanel();

            // We need to check if we are at the point after the last panel is already called OnClose.
            if (activePanel != null)
            {
                // We need to consume the back event when in the InputField.
                if (PlayerInput.IsGamepad && instance.TryExitInputWithGamepad(activePanel.Value))
                {
                    return;
                }

                // With a keyboard, back does nothing on this path when the top panel's object is
                // the EscMenuPanel registered in the type table.
                if (PlayerInput.IsKeyboard && TryGetPanel<EscMenuPanel>(out EscMenuPanel escMenuPanel)
                    && activePanel.Value.gameObject == escMenuPanel.gameObject)
                {
                    return;
                }


                // The first IBackHandler found in the top panel's hierarchy decides what back
                // does. A panel without one ignores the press.
                activePanel.Value.gameObject.GetComponentInChildren<IBackHandler>()?.OnBack();
            }
        }
        #endregion

        #region Public Static Methods

        #region Add Remove
        /// <summary>
        /// Pushes a panel onto the active list. Repeated adds of the same object are ignored.
        /// </summary>
        public static void AddActivePanel(GameObject panel)
        {
            if (instance == null)
            {
                return;
            }

            instance.InternalAddActivePanel(panel);
        }

        /// <summary>
        /// Removes a panel from any position in the list. Only removing the top one restores the
        /// selection and state of the panel below.
        /// </summary>
        public static void RemoveActivePanel(GameObject panel)
        {
            if (instance == null)
            {
                return;
            }

            instance.InternalRemoveActivePanel(panel);
        }
        #endregion

        #region Active Panels
        /// <summary>
        /// Returns the selection last recorded for the top panel. This can differ from its first
        /// selection once the user moves focus.
        /// </summary>
        public static GameObject GetLastPanelSelection()
        {
            if (instance == null)
            {
                return null;
            }

            return instance.InternalGetLastPanelSelection();
        }

        /// <summary>
        /// Asks the top panel's IFirstSelectHandler for a fresh default instead of returning the
        /// recorded selection.
        /// </summary>
        public static GameObject GetLastPanelDefaultSelection()
        {
            if (instance == null)
            {
                return null;
            }

            return instance.InternalGetLastPanelDefaultSelection();
        }

        public static void SetLastPanelSelection(GameObject newSelection)
        {
            if (instance == null)
            {
                return;
            }

            instance.UpdateLastPanelSelection(newSelection);
        }

        /// <summary>
        /// Overwrites the stored selection of a specific panel anywhere in the list. That value
        /// becomes the selection when every panel above it has been removed.
        /// </summary>
        public static void SetPanelSelection(GameObject panel, GameObject newSelection)
        {
            if (instance == null)
            {
                return;
            }

            instance.UpdatePanelSelection(panel, newSelection);
        }

        /// <summary>
        /// Compares GameObjects, not Panel components.
        /// </summary>
        public static bool IsLastPanel(GameObject panel)
        {
            if (instance == null)
            {
                return false;
            }

            return instance.IsLastActivePanel(panel);
        }

        /// <summary>
        /// Tests the first Panel component on the top object with `is`, so a subclass of T also
        /// matches.
        /// </summary>
        public static bool IsLastActivePanelOfType<T>()
            where T : Panel
        {
            if (instance == null)
            {
                return false;
            }

            return instance.InternalIsLastActivePanelOfType<T>();
        }

        /// <summary>Returns the last active Panel. Returns null if there is no active Panel.</summary>
        public static GameObject GetLastActivePanel()
        {
            if (instance == null)
            {
                return null;
            }

            // Just the last Panel is active.
            ActivePanel? panel = instance.GetLastPanel();
            if (panel != null)
            {
                return panel.Value.gameObject;
            }
            return null;
        }
        #endregion

        #region UI Helper
        /// <summary>
        /// Wraps Camera.WorldToScreenPoint and does not need a manager instance. The result is in
        /// pixels, with z as the distance from the camera.
        /// </summary>
        public static Vector3 GetScreenSpacePosition(Camera camera, Vector3 worldPosition)
        {
            return camera.WorldToScreenPoint(worldPosition);
        }
        #endregion

        #region Panel Find
        /// <summary>Adds a Panel of a unique type from Scene.</summary>
        /// <remarks>Add the Panel in OnPanelOpen(). Will not add the Panel if it is already added!</remarks>
        public static void AddUniquePanelReference(Panel panel)
        {
            if (instance == null)
            {
                return;
            }
            instance.InternalTryAddPanel(panel);
        }

        /// <summary>Removes a Panel of a unique type from Scene.</summary>
        /// <remarks>Remove the Panel in OnPanelClose().</remarks>
        public static void RemoveUniquePanelReference(Panel panel)
        {
            if (instance == null)
            {
                return;
            }
            instance.InternalTryRemovePanel(panel);
        }

        /// <summary>
        /// Reads the table of registered unique panels, not the active list, so the returned panel
        /// need not be open.
        /// </summary>
        public static bool TryGetPanel<T>(out T panel)
            where T : Panel
        {
            if (instance == null)
            {
                panel = null;
                return false;
            }

            return instance.InternalTryGetPanelByType(out panel);
        }

        public static bool TryGetPanel(Type type, out Panel panel)
        {
            if (instance == null)
            {
                panel = null;
                return false;
            }

            return instance.InternalTryGetPanelByType(type, out panel);
        }

        /// <summary>
        /// Searches the active list from oldest to newest, so the earliest GameObject carrying a T
        /// wins.
        /// </summary>
        public static bool TryGetActivePanel<T>(out T panel)
            where T : Panel
        {
            if (instance == null)
            {
                panel = null;
                return false;
            }

            return instance.TryGetActivePanelByType(out panel);
        }

        public static bool TryGetActivePanel(Type type, out Panel panel)
        {
            if (instance == null)
            {
                panel = null;
                return false;
            }

            return instance.InternalTryGetActivePanelByType(type, out panel);
        }

        /// <summary>
        /// True if any panel in the active list has a component of the given type.
        /// </summary>
        public static bool IsActivePanel(Type type)
        {
            if (instance == null)
            {
                return false;
            }

            return instance.IsActivePanelByType(type);
        }
        #endregion

        #region ActivePanelChanged
        public static event Action OnInitializationComplete;

        /// <summary>
        /// Belongs to the instance, so listeners added through the static wrappers do not carry
        /// over to a replacement manager. Additions made while no manager exists are dropped.
        /// </summary>
        private event Action OnActivePanelChanged;

        public static void AddListenerOnActivePanelChanged(Action action)
        {
            if (instance == null)
            {
                return;
            }

            instance.OnActivePanelChanged += action;
        }

        public static void RemoveListenerOnActivePanelChanged(Action action)
        {
            if (instance == null)
            {
                return;
            }

            instance.OnActivePanelChanged -= action;
        }
        #endregion

        #region Back
        /// <summary>
        /// Gates OnBack. CleanUp sets it back to true.
        /// </summary>
        public static void SetBackActive(bool state)
        {
            if (instance == null)
            {
                return;
            }

            instance.isBackActive = state;
        }
        #endregion

        #endregion

        #region Private Methods

        #region Panel Reference
        /// <summary>Used to get multiple unique panels.</summary>
        private bool TryGetActivePanelByType<T>(out T panel)
            where T : Panel
        {
            // Returns on the first match, so the oldest entry carrying a T wins. GetComponent<T>
            // also matches subclasses of T.
            panel = null;
            for (int i = 0; i < activePanels.Count; i++)
            {
                T temp = activePanels[i].gameObject.GetComponent<T>();
                if (temp != null)
                {
                    panel = temp;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Exact-type key lookup: a subclass registered under its own type is not found by asking
        /// for its base type.
        /// </summary>
        private bool InternalTryGetPanelByType(Type type, out Panel panel)
        {
            if (panelsTable.TryGetValue(type, out Panel found))
            {
                panel = found;
                return true;
            }

            panel = null;
            return false;
        }

        /// <summary>
        /// The key is typeof(T), and InternalTryAddPanel keys each panel by its runtime type, so
        /// the stored value is exactly a T.
        /// </summary>
        private bool InternalTryGetPanelByType<T>(out T panel)
            where T : Panel
        {
            if (InternalTryGetPanelByType(typeof(T), out Panel found))
            {
                panel = (T)found;
                return true;
            }

            panel = null;
            return false;
        }

        /// <summary>
        /// The cast to Panel throws if a component of a non-Panel type is found, so callers are
        /// expected to pass Panel subtypes.
        /// </summary>
        private bool InternalTryGetActivePanelByType(Type type, out Panel panel)
        {
            panel = null;

            for (int i = 0; i < activePanels.Count; i++)
            {
                Component component = activePanels[i].gameObject.GetComponent(type);
                if (component != null)
                {
                    panel = (Panel)component;
                    return true;
                }
            }

            return false;
        }

        private bool IsActivePanelByType(Type type)
        {
            for (int i = 0; i < activePanels.Count; i++)
            {
                if (activePanels[i].gameObject.GetComponent(type) != null)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Registers panels by runtime type, and instances whose exact type is Panel or TabPanel
        /// are never registered. A different object of an already registered type replaces the old
        /// one. Re-adding the same object changes nothing.
        /// </summary>
        private void InternalTryAddPanel(Panel panel)
        {
            Type type = panel.GetType();
            if (type != typeof(Panel)
                && type != typeof(TabPanel))
            {
                if (panelsTable.TryGetValue(type, out Panel found))
                {
                    if (found != panel)
                    {
                        panelsTable[type] = panel;
                        return;
                    }
                }
                else
                {
                    panelsTable.Add(panel.GetType(), panel);
                }
            }
        }

        /// <summary>
        /// Removes by type without checking identity. Removing any panel of a type clears whichever
        /// panel of that type is registered.
        /// </summary>
        private void InternalTryRemovePanel(Panel panel)
        {
            panelsTable.Remove(panel.GetType());
        }
        #endregion

        #region Add, Remove Panel
        /// <summary>
        /// The order of steps matters. The old top is blocked and its state exited before the new
        /// entry is appended; then the new state is entered and the selection set. Example: with
        /// [A] open, adding B blocks A at index 0, calls A's OnstateExit, appends B with its first
        /// selection, calls B's OnStateEnter, selects that element and raises OnActivePanelChanged.
        /// </summary>
        private void InternalAddActivePanel(GameObject panel)
        {
            // protection if multiple buildings send an add event to the ui manager
            if (HasActivePanel(panel))
            {
                return;
            }

            // Index is -1 when the list is empty, and DisableNavigation ignores that.
            DisableNavigation(activePanels.Count - 1);

            // Computed before the push so the new entry stores its selection from the start.
            GameObject firstSelection = InternalGetFirstSelection(panel);

            // This can happen, when a panel is force opened and bypasses the IUiPanelState.OnStateEnter().
            ActivePanel? activePanel = GetLastPanel();
            if (activePanel != null)
            {
                activePanel.Value.state?.OnstateExit();
            }

            // Should the panel handle the state?
            IUiPanelState state = panel.GetComponent<IUiPanelState>();

            activePanels.Add(new ActivePanel()
            {
                gameObject = panel,
                selection = firstSelection,
                state = state
            });

            if (state != null)
            {
                state.OnStateEnter();
            }

            SelectionManager.Selection = firstSelection;

            OnActivePanelChanged?.Invoke();
        }

        /// <summary>
        /// Returns null quietly when the hierarchy has no IFirstSelectHandler. It logs a warning
        /// when a handler exists but yields null.
        /// </summary>
        private GameObject InternalGetFirstSelection(GameObject panel)
        {
            IFirstSelectHandler firstSelectHandler = panel.GetComponentInChildren<IFirstSelectHandler>();
            if (firstSelectHandler == null)
            {
                return null;
            }

            GameObject firstSelection = firstSelectHandler.GetFirstSelection();

            if (firstSelection == null)
            {
                Debug.LogWarning(panel.name + " has no first selected element! This might lead to unexpected behavior.");
            }

            return firstSelection;
        }

        /// <summary>
        /// Finds the first entry for the object. Removing the top exits its state. Removing a
        /// covered entry only removes its blocker. Example: with [A,B,C], removing B unblocks and
        /// drops B, then returns early. Removing C from [A,C] exits C's state, then re-enters A's
        /// state, unblocks A and restores A's stored selection.
        /// </summary>
        private void InternalRemoveActivePanel(GameObject panel)
        {
            bool wasLastPanel = false;
            for (int i = 0; i < activePanels.Count; i++)
            {
                if (activePanels[i].IsPanel(panel))
                {
                    // If it is the last panel, we need to switch the selection. 
                    if (i == activePanels.Count - 1)
                    {
                        activePanels[i].state?.OnstateExit();
                        wasLastPanel = true;
                    }
                    else
                    {
                        // If it is not the last panel to be removed, we need to enable the previous navigation.
                        EnableNavigation(i);
                    }

                    activePanels.RemoveAt(i);
                    break;
                }
            }

            // Removing a covered panel, or an object not in the list, returns here without raising
            // OnActivePanelChanged.
            if (!wasLastPanel)
            {
                return;
            }

            // With no panels left, selection is cleared instead of restored.
            if (activePanels.Count == 0)
            {
                SelectionManager.Selection = null;
            }
            else
            {
                // We need a scene selection in case the new _active panel does not have a valid selection.

                // Can return null, if the panel does not have a valid Selectable to select.
                ActivePanel? activePanel = GetLastPanel();
                if (activePanel == null)
                {
                    return;
                }

                activePanel.Value.state?.OnStateEnter();

                EnableNavigation(activePanels.Count - 1);
                SelectionManager.Selection = activePanel.Value.selection;
            }

            OnActivePanelChanged?.Invoke();
        }

        /// <summary>
        /// Returns a copy of the struct. Edits to it would not reach the list, which is why the
        /// selection updates write a new ActivePanel back by index.
        /// </summary>
        private ActivePanel? GetLastPanel()
        {
            if (activePanels.Count > 0)
            {
                return activePanels[activePanels.Count - 1];
            }

            return null;
        }

        #endregion

        #region Selection
        /// <summary>
        /// Records the newest non-null selection for the top panel. Null selections are ignored, so
        /// losing focus keeps the last remembered element.
        /// </summary>
        private void UpdateLastPanelSelection(GameObject selection)
        {
            if (activePanels.Count > 0 && selection != null)
            {
                int index = activePanels.Count - 1;

                if (activePanels[index].selection == selection)
                {
                    // protects against updating this panels Selection multiple times in the first frame.
                    return;
                }

                // ActivePanel is a struct held in a List, so the entry is replaced whole rather
                // than edited through the indexer.
                activePanels[index] = new ActivePanel()
                {
                    gameObject = activePanels[index].gameObject,
                    selection = selection,
                    state = activePanels[index].state
                };
            }
        }

        /// <summary>
        /// Same update for the first entry matching the given panel. An object not in the list is
        /// ignored.
        /// </summary>
        private void UpdatePanelSelection(GameObject panel, GameObject selection)
        {
            if (activePanels.Count > 0 && selection != null)
            {
                for (int i = 0; i < activePanels.Count; i++)
                {
                    ActivePanel panelInList = activePanels[i];
                    if (panelInList.IsPanel(panel))
                    {
                        if (activePanels[i].selection == selection)
                        {
                            // protects against updating this panels Selection multiple times in the first frame.
                            return;
                        }

                        activePanels[i] = new ActivePanel()
                        {
                            gameObject = activePanels[i].gameObject,
                            selection = selection,
                            state = activePanels[i].state
                        };

                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Hooked to SelectionManager in Awake, so each selection change is remembered for the top
        /// panel.
        /// </summary>
        private void OnSelectionChanged(GameObject selection)
        {
            UpdateLastPanelSelection(selection);
        }
        #endregion

        #region Input
        /// <summary>
        /// Checks the panel's recorded selection for a uGUI InputField, then a TMP_InputField, then
        /// an InputFieldExtended. The first focused one is deactivated and true is returned, so the
        /// back press is consumed. An unfocused field lets back proceed.
        /// </summary>
        private bool TryExitInputWithGamepad(ActivePanel activePanel)
        {
            if (activePanel.selection == null)
            {
                return false;
            }

            InputField inputField = activePanel.selection.GetComponent<InputField>();
            if (inputField != null && inputField.isFocused)
            {
                inputField.DeactivateInputField();
                return true;
            }

            TMP_InputField tmpInputField = activePanel.selection.GetComponent<TMP_InputField>();
            if (tmpInputField != null && tmpInputField.isFocused)
            {
                tmpInputField.DeactivateInputField(false);
                return true;
            }

            InputFieldExtended inputFieldExt = activePanel.selection.GetComponent<InputFieldExtended>();
            if (inputFieldExt != null && inputFieldExt.isFocused)
            {
                inputFieldExt.DeactivateInputField(false);
                return true;
            }

            return false;
        }
        #endregion

        #region Utils
        private bool HasActivePanel(GameObject panel)
        {
            for (int i = 0; i < activePanels.Count; i++)
            {
                if (activePanels[i].IsPanel(panel))
                {
                    return true;
                }
            }

            return false;
        }

        private bool IsLastActivePanel(GameObject panel)
        {
            if (activePanels.Count == 0)
            {
                return false;
            }

            return activePanels[activePanels.Count - 1].gameObject == panel;
        }

        private bool InternalIsLastActivePanelOfType<T>()
            where T : Panel
        {
            if (activePanels.Count == 0)
            {
                return false;
            }

            return activePanels[activePanels.Count - 1].gameObject.GetComponent<Panel>() is T;
        }

        private GameObject InternalGetLastPanelSelection()
        {
            if (activePanels.Count == 0)
            {
                return null;
            }

            return activePanels[activePanels.Count - 1].selection;
        }

        /// <summary>
        /// Unlike InternalGetFirstSelection, this reads IFirstSelectHandler from the panel root
        /// itself, not from its children.
        /// </summary>
        private GameObject InternalGetLastPanelDefaultSelection()
        {
            if (activePanels.Count == 0)
            {
                return null;
            }

            return activePanels[activePanels.Count - 1].gameObject.GetComponent<IFirstSelectHandler>().GetFirstSelection();
        }
        #endregion

        #region Navigation Blocker
        /// <summary>
        /// Adds a NavigationBlocker to the covered panel when the inspector flag is on. A negative
        /// index means there is no panel to block.
        /// </summary>
        private void DisableNavigation(int index)
        {
            if (!createNavigationBlocker || index < 0)
            {
                return;
            }

            activePanels[index].gameObject.AddComponent<NavigationBlocker>();
        }

        /// <summary>
        /// Disables the blocker first so it stops acting at once, because Destroy only takes effect
        /// at the end of the frame.
        /// </summary>
        private void EnableNavigation(int index)
        {
            if (!createNavigationBlocker || index < 0)
            {
                return;
            }

            NavigationBlocker navigationBlocker = activePanels[index].gameObject.GetComponent<NavigationBlocker>();
            navigationBlocker.enabled = false;

            Destroy(navigationBlocker);
        }
        #endregion

        #endregion

        #region Container
        /// <summary>
        /// Entry in the active list: the panel object, the selection to restore when it becomes top
        /// again, and its optional state handler.
        /// </summary>
        [Serializable]
        private struct ActivePanel
        {
            #region Fields
            public GameObject gameObject;
            public GameObject selection;
            public IUiPanelState state;
            #endregion

            #region Public Methods

            public bool IsPanel(GameObject panel)
            {
                return gameObject == panel;
            }

            /// <summary>
            /// A null state means the panel has no per-frame behaviour.
            /// </summary>
            public void UpdateState()
            {
                if (state == null)
                {
                    return;
                }

                state.OnStateUpdate();
            }
            #endregion
        }
        #endregion

        #region Inspector Fields
        /// <summary>
        /// When false, DisableNavigation and EnableNavigation do nothing, and covered panels stay
        /// navigable.
        /// </summary>
        [Header("Navigation")]
        [Tooltip("Creates a navigation blocker for previous active panels, only the last is interactbale.")]
        [SerializeField]
        private bool createNavigationBlocker = true;
        #endregion

        #region Non Inspector Fields
        /// <summary>
        /// Ordered oldest to newest; the last element is the focused panel.
        /// </summary>
        private List<ActivePanel> activePanels = new List<ActivePanel>();
        /// <summary>
        /// One registered Panel per concrete runtime type. Entries can compare equal to null after
        /// their objects are destroyed, until CleanUp prunes them.
        /// </summary>
        private Dictionary<Type, Panel> panelsTable = new Dictionary<Type, Panel>();
        private bool isBackActive = true;
        #endregion
    }

    /// <summary>
    /// Walks up the transform hierarchy to find the nearest ancestor carrying a Panel.
    /// </summary>
    public static class ActivePanelExtensions
    {
        #region Public Static Methods
        /// <remarks>Is slow if the panel is the last active panel. Should be only used in code, that is executed once e.g. when opening a Panel</remarks>
        public static Panel FindParentPanel(this GameObject panel)
        {
            // Starts at the parent, so a Panel on the object itself is skipped. The loop stops at
            // the first match or after checking the root, and returns null if nothing matched.
            Transform parent = panel.transform.parent;
            Panel result = null;
            while (result == null)
            {
                result = parent.GetComponent<Panel>();
                parent = parent.parent;
                if (parent == null)
                {
                    break;
                }
            }
            return result;
        }

        /// <remarks>Is slow if the panel is the last active panel. Should be only used in code, that is executed once e.g. when opening a Panel</remarks>
        public static Panel FindParentPanel(this Panel panel)
        {
            // Same upward search from a Panel. Its own component is skipped, so a nested panel
            // finds its enclosing panel.
            Transform parent = panel.transform.parent;
            Panel result = null;
            while (result == null)
            {
                result = parent.GetComponent<Panel>();
                parent = parent.parent;
                if (parent == null)
                {
                    break;
                }
            }
            return result;
        }
        #endregion
    }
}
