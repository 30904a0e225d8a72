/*
 * Keeps one UI selection in step between Unity's EventSystem and a cached object, and switches
 * between gamepad-driven selection and no selection as the active control scheme changes. Awake
 * registers the instance and subscribes to control changes and persistent initialization. When
 * initialization completes, a coroutine waits for the game map (outside the main menu) and then
 * for an EventSystem, after which the one-shot onInitialized listeners run. Every frame, Update
 * reconciles the EventSystem's selected object with the cached one, restores lost selections and
 * falls back to a default from UiManager. Static members expose the selection, the mode, the
 * module's move and submit actions, and debug overlays that show the selected object's path and
 * tint it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;
using TerraScape.Gameplay;
using PlayerInput = TerraScape.Gameplay.PlayerInput;

namespace TerraScape.UI
{
    public class SelectionManager : MonoBehaviour
    {
        [Header("References")]
        [SerializeField] private UnityEngine.InputSystem.PlayerInput unityPlayerInput;
        [SerializeField] private TerraScape.Gameplay.PlayerInput playerInput;

        [Header("UI Mapping")]
        [SerializeField] private InputActionReference defaultNavigationReference;
        [SerializeField] private InputActionReference secondaryNavigationReference;
        [SerializeField] private InputActionReference defaultSubmitReference;
        /// <summary>
        /// Handed out by GetRadialNavigation; this class never assigns it to the module itself.
        /// </summary>
        [SerializeField] private InputActionReference radialNavigationReference;

        private EventSystem eventSystem;
        private InputSystemUIInputModule inputSystemUIInputModule;

        [Header("Debug")]
        [SerializeField] private bool debug = false;
        [SerializeField] private Canvas screenDebugCanvas;
        [SerializeField] private TextMeshProUGUI screenDebugTextfield;
        [SerializeField] private TextMeshProUGUI screenDebugModeTextfield;

        [Header("Helper")]
        [SerializeField, Tooltip("Create a helper script which forwards events to nested elements")] private bool createTempSelectionHelper = true;

        [Header("Globals")]
        [SerializeField] private float cycleDuration = 0.2f;
        [SerializeField] private float defaultNavigationCooldown = 0.25f;

        /// <summary>
        /// Backing field for CurrentInternalSelection, the cached selection that
        /// UpdateCurrentSelection compares against the EventSystem's each frame.
        /// </summary>
        [SerializeField] private GameObject currentSelectedObject;

        // Debug
        [SerializeField] private Color debugSelectableImageColor = Color.white;
        [SerializeField] private Color debugSelectableColor = Color.red;
        // ---------------------------------

        private static SelectionManager instance;

        /// <summary>
        /// Reads null until both the instance and its EventSystem exist.
        /// </summary>
        public static GameObject Selection
        {
            get
            {
                if(instance == null || instance.eventSystem == null)
                {
                    return null;
                }

                return instance.eventSystem.currentSelectedGameObject;
            }
            set
            {
                // Writes are dropped until the EventSystem has been found. A non-null value is
                // also dropped while Mode is None, but null is still accepted so a selection can
                // be cleared.
                if(instance == null || !instance.IsInitialized_Internal())
                {
                    return;
                }

                if(value != null && Mode == SelectionMode.None)
                {
                    return;
                }

                if (value == instance.eventSystem.currentSelectedGameObject)
                {
                    return;
                }

                // The cache is updated first, so OnSelectionChanged fires before the EventSystem
                // itself receives the new object.
                instance.CurrentInternalSelection = value;
                instance.eventSystem.SetSelectedGameObject(value);
            }
        }

        /// <summary>
        /// Setting this never touches the EventSystem. It attaches the selection helper, refreshes
        /// the debug text and tint, and raises OnSelectionChanged, even for null.
        /// </summary>
        private GameObject CurrentInternalSelection
        {
            get => currentSelectedObject;
            set
            {
                instance.AddTempSelectionHelper(value);
                instance.currentSelectedObject = value;
                instance.UpdateScreenDebugText();
                instance.SetSelectableColor();
                OnSelectionChanged?.Invoke(value);

            }
        }
        
        /// <summary>
        /// Within this class only OnDeviceChange writes it: Gamepad allows selections, and None
        /// keeps the selection null.
        /// </summary>
        public static SelectionMode Mode { get; set; }
        public static bool IsInitialized => instance != null ? instance.IsInitialized_Internal() : false;
        public static event Action<SelectionMode> OnSelectionModeChanged;
        public static event Action<GameObject> OnSelectionChanged;

        public static bool HasMenuSelection
        {
            get
            {
                if (Mode == SelectionMode.Gamepad && instance.IsMainMenu())
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// IsCardSelection is true for every in-game state that is neither building nor an open
        /// escape menu. With a gamepad, no building preview and the escape menu closed,
        /// IsCardSelection is true, so this returns true. It is false only while the menu shows
        /// content and no preview exists.
        /// </summary>
        public static bool HasGameSelection
        {
            get
            {
                if (Mode == SelectionMode.Gamepad && (instance.IsBuilding() || instance.IsCardSelection()))
                {
                    return true;
                }

                return false;
            }
        }

        public static string SelectionModeString => Mode.ToString();

        /// <summary>
        /// One-shot: listeners run once when scene initialization finishes and the event is then
        /// cleared.
        /// </summary>
        public static event Action onInitialized;

        /// <summary>
        /// Falls back to the serialized default of 0.2 seconds when no instance exists; the
        /// accessors below read instance directly.
        /// </summary>
        public static float CycleDuration => instance != null ? instance.cycleDuration : 0.2f;
        public static float DefaultNavigationCooldown => instance.defaultNavigationCooldown;
        public static InputSystemUIInputModule InputSystemUIInputModule => instance.inputSystemUIInputModule;
        public static InputActionReference DefaultNavigationReference => instance.defaultNavigationReference;

        // Initialization
        #region
        private void Awake()
        {
            // The static instance is whichever SelectionManager woke last; every static member
            // routes through it.
            instance = this;
            Initialize();
        }

        private void Initialize()
        {
            // EventSystem and module lookup is deferred until GameManager reports persistent
            // initialization.
            PlayerInput.onControlsChanged += OnDeviceChange;
            GameManager.onPersistentInitializationComplete += SceneInitialization;
            UpdateScreenDebugText();
        }

        private IEnumerator SceneInitializationRoutine()
        {
            // Outside the main menu, the lookup waits until the current game exists and its hex
            // grid reports map creation complete.
            if(!playerInput.IsMainMenu)
            {
                // Wait For Game Initialization
                while(Game.currentGame == null || Game.currentGame.hexGrid == null || !Game.currentGame.hexGrid.mapCreationCompleted)
                {
                    yield return null;
                }
            }

            // Polls EventSystem.current once per frame, yielding before each try. IsInitialized
            // stays false until the lookup succeeds, and the module is cached in the same step.
            while(eventSystem == null)
            {
                yield return null;
                eventSystem = EventSystem.current;

                if(eventSystem != null)
                {
                    inputSystemUIInputModule = eventSystem.GetComponent<InputSystemUIInputModule>();
                    if(debug)
                    {
                        Debug.Log("Finish Selection Manager Scene Initialization");
                    }
                }
            }

            // Clearing after the invoke makes each subscription fire at most once.
            onInitialized?.Invoke();
            onInitialized = null;
        }

        private void SceneInitialization()
        {
            StartCoroutine(SceneInitializationRoutine());
        }

        private void OnDestroy()
        {
            // Both static subscriptions are removed so they stop calling into this destroyed
            // component.
            PlayerInput.onControlsChanged -= OnDeviceChange;
            GameManager.onPersistentInitializationComplete -= SceneInitialization;
        }
        #endregion
        // ------------------------------------

        private void Update()
        {
            OnSelectionUpdate();
        }

        // Selection Management
        #region
        private void OnSelectionUpdate()
        {          
            // Nothing is reconciled before the EventSystem is found.
            if(!IsInitialized_Internal())
            {
                return;
            }

            UpdateCurrentSelection();
        }

        private bool IsInitialized_Internal()
        {
            if(eventSystem == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reconciles in four steps. It adopts an EventSystem selection that differs from the
        /// cache, then restores the cached object if the EventSystem lost its selection. Next it
        /// replaces a cached object that has gone inactive, and finally it picks a default when
        /// both are empty.
        /// </summary>
        private void UpdateCurrentSelection()
        {
           // In None mode the selection is left alone, so a cleared selection is not refilled by
           // the fallbacks below.
           if(Mode == SelectionMode.None)
           {
               return;
           }

           if(Selection != null && CurrentInternalSelection != Selection)
           {
                // Assigning the cache directly skips SetSelectedGameObject, since the EventSystem
                // already holds this object.
                CurrentInternalSelection = Selection;

                if(debug && Selection != null)
                {
                    Debug.Log($@"Internal SELECTION != Selection FALLBACK: {Selection.name}");
                }
           }

           if(Selection == null)
           {
               if(CurrentInternalSelection != null)
               {
                    // The setter compares against the EventSystem's empty selection, so restoring
                    // raises OnSelectionChanged again for the same object.
                    Selection = CurrentInternalSelection;
               }
           }

           // An object hidden in the hierarchy is replaced by the default. If UiManager has none,
           // Selection becomes null and the last fallback retries on later frames.
           if(CurrentInternalSelection != null && CurrentInternalSelection.activeInHierarchy == false) 
           {
                Selection = GetDefaultSelection(Mode);

                if(debug && Selection != null)
                {
                    Debug.Log($@"INVALID SELECTION - FALLBACK: {Selection.name}");
                }
                return;
           }

           // Fallback
           if(CurrentInternalSelection == null && Selection == null)
           {
               Selection = GetDefaultSelection(Mode);

               if(debug && Selection != null)
               {
                   Debug.Log($@"NO SELECTION - FALLBACK: {Selection.name}");
               }
           }
        }
        #endregion
        // --------------------------------

        // SelectionMode Management
        #region
        // UI Actions
        #region
        public static void SetToDefaultNavigation()
        {
            if(instance == null)
            {
                return;
            }

            // Requires the input module found during scene initialization, like the other
            // navigation and submit setters.
            instance.SwitchNavigationRoutine(instance.defaultNavigationReference);
        }

        public static InputActionReference GetDefaultNavigation()
        {
            return instance.defaultNavigationReference;
        }

        public static void SetToSecondaryNavigation()
        {
            if(instance == null)
            {
                return;
            }

            instance.SwitchNavigationRoutine(instance.secondaryNavigationReference);
        }

        public static void SetNavigation(InputActionReference inputActionReference)
        {
            if(instance == null)
            {
                return;
            }

            instance.SwitchNavigationRoutine(inputActionReference);
        }

        public static void SetSubmit(InputActionReference inputActionReference)
        {
            if(instance == null)
            {
                return;
            }

            // Replaces the module's submit action; SetToDefaultSubmit restores the serialized
            // default.
            instance.inputSystemUIInputModule.submit = inputActionReference;
        }

        public static void SetToDefaultSubmit()
        {
            if(instance == null)
            {
                return;
            }

            instance.inputSystemUIInputModule.submit = instance.defaultSubmitReference;
        }

        private void SwitchNavigationRoutine(InputActionReference inputActionReference)
        {
            // The move action is reassigned only when it differs, and the debug log then names the
            // action now in use.
            if(inputSystemUIInputModule.move != inputActionReference)
            {
                inputSystemUIInputModule.move = inputActionReference;
            }

            if(debug && inputSystemUIInputModule.move != null)
            {
                Debug.Log("Navigation Map: " + inputSystemUIInputModule.move.name + " is active!");
            }
        }

        public static InputActionReference GetRadialNavigation()
        {
            return instance.radialNavigationReference;
        }
        #endregion
        // ---------------------

        // Input Management
        #region
        private void OnDeviceChange(string deviceName)
        {
            if(!IsInitialized_Internal())
            {
                return;
            }

            // Mode is set before Selection because the Selection setter rejects non-null values
            // while Mode is None.
            if(PlayerInput.IsGamepad)
            {
                Mode = SelectionMode.Gamepad;
                Selection = GetDefaultSelection(Mode);

                Cursor.visible = false;
            }
            else if(PlayerInput.IsKeyboard)
            {
                // Mode becomes None before clearing. UpdateCurrentSelection returns early in None
                // mode, so the cleared selection stays cleared.
                Mode = SelectionMode.None;
                Selection = null;

                Cursor.visible = true;
            }

            // Also raised when the device is neither gamepad nor keyboard, in which case Mode is
            // unchanged.
            OnSelectionModeChanged?.Invoke(Mode);
        }

        // Active Checks
        #region
        private bool IsNone()
        {
            return PlayerInput.IsKeyboard;
        }

        private bool IsMainMenu()
        {
            return playerInput.IsMainMenu;
        }

        private bool IsCardSelection()
        {
            // Anything in game that is not an open escape menu or a building preview counts as
            // card selection.
            return !playerInput.IsMainMenu && !IsInGameMenu() && !IsBuilding();
        }

        private bool IsInGameMenu()
        {
            return !playerInput.IsMainMenu && EscMenuPanel.Instance != null && EscMenuPanel.Instance.isAnyContentActive;
        }

        private bool IsBuilding()
        {
            return !playerInput.IsMainMenu && Game.currentGame.HasBuildingPreview;
        }
        #endregion
        // --------------------

        // internal logic
        #region
        private void AddTempSelectionHelper(GameObject selection, bool onSelect = false)
        {
            // Helpers are skipped for null objects, in None mode, when disabled in the inspector,
            // and for TMP_Dropdown objects. An existing helper is checked first, so each object
            // gets at most one.
            if(!createTempSelectionHelper || selection == null || Mode == SelectionMode.None || selection.GetComponent<TMP_Dropdown>() != null)
            {
                return;
            }

            if(selection.GetComponent<TempSelectionHelper>() == null)
            {
                TempSelectionHelper selectionHelper = selection.AddComponent<TempSelectionHelper>().Initialize();

                // With onSelect set, the new helper is handed a select event naming the object,
                // through its OnSelect.
                if(onSelect)
                {
                    BaseEventData eventData = new BaseEventData(eventSystem);
                    eventData.selectedObject = selection;

                    selectionHelper.OnSelect(eventData);
                }
            }
        }

        private GameObject GetDefaultSelection(SelectionMode mode)
        {
            // Gamepad mode prefers the last selection UiManager recorded for a panel, then that
            // panel's default; any other mode yields null.
            if(mode == SelectionMode.Gamepad)
            {
                GameObject selection = UiManager.GetLastPanelSelection();
                if (selection == null)
                {
                    return UiManager.GetLastPanelDefaultSelection();
                }

                return selection;
            }

            return null;
        }

        private void UpdateScreenDebugText()
        {
            if(!debug)
            {
                return;
            }

            // The debug canvas is shown only while a gamepad is the active control, and this
            // happens before the textfield checks below.
            screenDebugCanvas.gameObject.SetActive(PlayerInput.IsGamepad);
            
            if(screenDebugTextfield == null || screenDebugTextfield.gameObject.activeSelf == false)
            {
                return;
            }

            if(CurrentInternalSelection == null)
            {
                screenDebugTextfield.text = "None";
                return;
            }

            screenDebugTextfield.text = GetScreenSelectionPath();
        }

        /// <summary>
        /// For a Button under Panel under Canvas, GetParentString yields [Button, Panel, Canvas].
        /// The reverse loop joins it as "Canvas/Panel/Button", with no slash after the last name.
        /// </summary>
        private string GetScreenSelectionPath()
        {
            List<string> displayStrings = new List<string>();
            displayStrings = GetParentString(ref displayStrings, CurrentInternalSelection.transform);

            string concatString = string.Empty;
            for(int i = displayStrings.Count - 1; i >= 0 ; i--)
            {
                concatString += displayStrings[i];

                if(i > 0)
                {
                    concatString += "/";
                }
            }

            return concatString;
        }

        /// <summary>
        /// Walks from the given transform up to the root, adding each name, so the list runs from
        /// leaf to root and the caller reverses it.
        /// </summary>
        private List<string> GetParentString(ref List<string> displayStrings, Transform parent)
        {
            if(parent == null)
            {
                return displayStrings;
            }
                    
            displayStrings.Add(parent.name);
            return GetParentString(ref displayStrings, parent.parent);
        }
    

        private void SetSelectableColor()
        {
            // Tinting runs only in debug mode and not while the keyboard is active.
            if(!debug || CurrentInternalSelection == null || PlayerInput.IsKeyboard)
            {
                return;
            }

            // GetComponentInChildren checks the object itself before its children.
            UnityEngine.UI.Selectable selectable = CurrentInternalSelection.GetComponentInChildren<UnityEngine.UI.Selectable>();
            
            if(selectable == null)
            {
                return;
            }

            // Transition is forced to ColorTint so that selectedColor takes effect. ColorBlock is
            // a struct, so it is copied, edited and assigned back.
            selectable.transition = UnityEngine.UI.Selectable.Transition.ColorTint;
            ColorBlock colorBlock = selectable.colors;
            colorBlock.selectedColor = debugSelectableColor;
            selectable.colors = colorBlock;

            if(selectable.image != null)
            {
                selectable.image.color = debugSelectableImageColor;
            }
        }
        #endregion
        // --------------------------
        #endregion
        // ----------------------------
        #endregion
    }
}
