/*
 * Routes Unity Input System actions to the game, the UI and the hex map camera, and tracks which
 * control scheme is in use. Awake sets the singleton, looks up the PlayerInput component and
 * action references, then enables the General, Player and UI maps and subscribes one handler per
 * action. OnDestroy removes those handlers. Each frame Update first caches whether the pointer is
 * over UI. It then tracks mouse presses and drags in the main menu or editor, and in a running
 * game raycasts the cell under the pointer or screen centre and moves, zooms and rotates the
 * camera. Static properties share scheme, mouse and invert state with other code, and double
 * bindings suppress a press action while a hold action on the same control runs.
 */
using MyBox;
using System;
using System.Collections;
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Map;
using Terrascape.Steamworks;
using TerraScape.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;
using TerraScape.Save;
using TerraScape.Challenges.Editor;

namespace TerraScape.Gameplay
{
    /// <summary>
    /// Is not only responsible for any Player Input: <br></br>
    /// - Mouse Input<br></br>
    /// - Gamepad Input<br></br>
    /// - Keyboard Input<br></br>
    /// But also for MapCamera Movement.
    /// </summary>
    public class PlayerInput : MonoBehaviour
    {
        /// <summary>
        /// Read through the static HexMapCamera._hexMapCamera on every access, so it is null until
        /// a map camera exists; GameUpdate checks it before any raycast or camera work.
        /// </summary>
        private HexMapCamera HexMapcamera => HexMapCamera._hexMapCamera;
        /// <summary>
        /// Looked up through Camera.main on every access, so after a scene change it yields the new
        /// main camera; OnSceneStart re-assigns it to the PlayerInput component for that reason.
        /// </summary>
        private Camera Camera => Camera.main;

        /// <summary>
        /// Set in script. Not changeable in inspector
        /// </summary>
        public static string CurrentControlScheme { get; set; }
        /// <summary>
        /// While true, OnControlsChanged returns at once, so CurrentControlScheme, CurrentGamepad
        /// and the onControlsChanged event all keep their old values even if the player switches
        /// device.
        /// </summary>
        public static bool BlockDeviceChange { get; set; }
        /// <summary>
        /// Both checks compare the scheme name with the constants below; when the scheme is null or
        /// has another name both are false, and GameUpdate then skips HandleCamera and HandleInput
        /// raycasts with an empty layer mask.
        /// </summary>
        public static bool IsGamepad => CurrentControlScheme == GamepadScheme;
        public static bool IsKeyboard => CurrentControlScheme == KeyboardMouseScheme;
        /// <summary>
        /// Short-circuit order matters: SteamUtils is only queried once the build is a Steam
        /// project and the Steam manager reports itself initialized, otherwise the result is false.
        /// </summary>
        public static bool IsSteamDeck
        {
            get
            {
                if (SteamManager.IsSteamProject && SteamManager.Initialized && Steamworks.SteamUtils.IsSteamRunningOnSteamDeck())
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Set by rebinding code elsewhere; Input_Cancel checks it and does not forward the Cancel
        /// action to the game menu while it is true.
        /// </summary>
        public static bool IsRebinding { get; set; }
        /// <summary>
        /// Copied from the serialized preventRebindDuplicates field in InitializeInputActions so
        /// rebinding code can read it without an instance.
        /// </summary>
        public static bool PreventRebindDuplicates { get; set; }

        /// <summary>
        /// Static, so binding overrides from the settings and the mouse button swap are applied
        /// once per run even when several scenes create their own PlayerInput.
        /// </summary>
        public static bool InitialzedBindingOverrides { get; set; }
        public static Mouse CurrentMouse { get; set; }
        /// <summary>
        /// When true, InvertMouseKeybind maps left-button binding paths to the right button and the
        /// reverse.
        /// </summary>
        public static bool MouseButtonSwapped { get; set; }
        /// <summary>
        /// Only set in the main menu or editor scene: it becomes true once the pointer has moved
        /// more than 0.1 from MouseDownPosition while a button is held, and is cleared on release.
        /// </summary>
        public static bool IsMouseDown { get; private set; }
        /// <summary>
        /// Written by GameUpdate, MainMenuUpdate and Input_RadialMenu, so readers see whichever of
        /// those ran last.
        /// </summary>
        public static Vector2 MousePosition { get; private set; }
        public static Vector2 MouseDownPosition { get; set; }
        /// <summary>
        /// Only refreshed by MainMenuUpdate; in a running game it keeps its last main-menu value.
        /// </summary>
        public static Vector2 MouseScrollWheelValue { get; private set; }
        /// <summary>
        /// InvertX and InvertY negate the matching axis before CameraClickRotation applies mouse or
        /// stick input.
        /// </summary>
        public static bool InvertX { get; set; }
        public static bool InvertY { get; set; }
        /// <summary>
        /// Both flags are recomputed in OnSceneStart by searching the scene for a MainMenu or
        /// ChallengeMapEditor component.
        /// </summary>
        public bool IsMainMenu { get; private set; }
        public bool IsEditorScene { get; private set; }
        public bool IsConsoleActive => Game.currentGame != null && Game.currentGame.gameMenu.isConsoleActive;
        public bool IsSaveLoadPanelActive => SaveLoadManager.Instance != null
            && SaveLoadManager.Instance.IsSaveOrLoadPanelActive;
        /// <summary>
        /// EscMenuPanel.Instance is only dereferenced once a game exists, so outside a game this is
        /// false without touching the panel.
        /// </summary>
        public bool IsEscapeMenuActive => Game.currentGame != null && EscMenuPanel.Instance.isAnyContentActive;
        /// <summary>
        /// Caches the notification history panel on first success; while the game menu returns null
        /// it asks again on every call. The log counts as in use for any panel state other than
        /// NONE or Disabled.
        /// </summary>
        public bool IsLogInUse
        {
            get
            {
                if (Game.currentGame == null)
                    return false;

                if (notificationHistoryPanel == null)
                {
                    notificationHistoryPanel = Game.currentGame.gameMenu.GetNotificationHistoryPanel();
                    if (notificationHistoryPanel == null)
                        return false;
                }

                if (notificationHistoryPanel.GetState == NotificationHistoryPanel.State.NONE
                    || notificationHistoryPanel.GetState == NotificationHistoryPanel.State.Disabled)
                    return false;

                return true;
            }
        }

        /// <summary>
        /// These defaults are replaced in Initialize by masks built from the layer names in
        /// LayerSettings, so only those names decide what the raycasts hit.
        /// </summary>
        private int terrainLayerMask = 1024;
        private int raycastLayerMask = 2048;

        /// <summary>
        /// Multiplies the smoothed keyboard or stick movement each frame before edge scrolling and
        /// drag movement are added.
        /// </summary>
        [Header("Input")]
        [SerializeField, Range(0.1f, 1f)]
        float moveMapSpeed = 0.8f;
        /// <summary>
        /// Smoothing time passed to Vector2.SmoothDamp in MoveCamera; larger values make the camera
        /// follow input more slowly.
        /// </summary>
        [SerializeField, Range(0.01f, 0.1f)]
        float smoothCamSpeed = 0.1f;
        /// <summary>
        /// Scales the per-frame pointer delta of a click-drag before it is multiplied by the map
        /// grab setting.
        /// </summary>
        [SerializeField, Range(0.001f, 0.1f)]
        float mouseMoveMapSpeed = 0.01f;
        [SerializeField]
        float moveGamepadMul = 0.5f;
        /// <summary>
        /// Third factor of edgeScrollingSpeed together with the two edge-scrolling settings read in
        /// UpdateCursorBehaviour.
        /// </summary>
        [SerializeField]
        float edgeScrollingMultiplier = 0.5f;
        /// <summary>
        /// Computed, not serialized: UpdateCursorBehaviour overwrites it at start and whenever
        /// cursor settings change.
        /// </summary>
        float edgeScrollingSpeed = 0.5f;
        /// <summary>
        /// Width in pixels of the band along each screen border where the keyboard-and-mouse
        /// pointer triggers edge scrolling.
        /// </summary>
        [SerializeField]
        float edgeSize = 10f;
        /// <summary>
        /// Distance in pixels the pointer must drift from the press point before a click-drag
        /// starts moving the map.
        /// </summary>
        [SerializeField]
        float clickMovementThreshhold = 0.1f;

        /// <summary>
        /// Applied to the zoom action's y value for keyboard and mouse; gamepads use
        /// gamepadZoomSpeed instead.
        /// </summary>
        [SerializeField, Range(0.0001f, 0.01f)]
        float mouseZoomSpeed = 0.001f;

        /// <summary>
        /// Applied per frame to the CameraRotate action value, only for the keyboard-and-mouse
        /// scheme.
        /// </summary>
        [SerializeField, Range(0.1f, 1f)]
        float cameraRotationSpeed = 0.8f;

        /// <summary>
        /// Used for mouse click-rotation as is; the gamepad tilt stick uses eight times this value.
        /// </summary>
        [SerializeField, Range(0.01f, 1f)]
        float cameraRotationClickSpeed = 0.1f;

        [Header("Gamepad")]
        [SerializeField]
        float gamepadZoomSpeed = 1f;
        [SerializeField, Tooltip("The color set for the center cell when using a gamepad.")]
        Color gamepadCenterHighlight = Color.white;

        /// <summary>
        /// Control paths compared with a binding's effective and override paths in
        /// InvertMouseKeybind.
        /// </summary>
        public static readonly string LMBPath = "<Mouse>/leftButton";
        public static readonly string RMBPath = "<Mouse>/rightButton";
        /// <summary>
        /// These names must equal the control scheme names in the input actions asset, because
        /// IsKeyboard and IsGamepad compare them with playerInput.currentControlScheme.
        /// </summary>
        public static readonly string KeyboardMouseScheme = "Keyboard&Mouse";
        public static readonly string GamepadScheme = "Gamepad";

        /// <summary>
        /// Gates every "INPUT:" log line in the handlers below.
        /// </summary>
        [SerializeField]
        bool debugLogs = false;
        /// <summary>
        /// Exposed to other code only through the static PreventRebindDuplicates, copied once in
        /// InitializeInputActions.
        /// </summary>
        [SerializeField]
        bool preventRebindDuplicates = false;
        /// <summary>
        /// Serialized here and published through the static PreviousTabActionReference and
        /// NextTabActionReference properties.
        /// </summary>
        [SerializeField]
        InputActionReference previousTabActionReference;
        [SerializeField]
        InputActionReference nextTabActionReference;
        /// <summary>
        /// When on and a gamepad is active, MoveCamera reads CurrentMouse for edge scrolling and
        /// click-drag movement, so CurrentMouse must be set in that case.
        /// </summary>
        [SerializeField]
        bool gamepadEdgeScrolling;

        /// <summary>
        /// Assigned in Awake; Instance falls back to a scene search when it is read before any
        /// Awake ran or after the object was destroyed.
        /// </summary>
        static PlayerInput instance = null;

        /// <summary>
        /// Set in OnControlsChanged to Gamepad.current when the new scheme is the gamepad one,
        /// otherwise null.
        /// </summary>
        public Gamepad CurrentGamepad { get; private set; }

        /// <summary>
        /// The scene search runs only while the cached instance is null, so repeated reads after
        /// Awake return the cached object.
        /// </summary>
        public static PlayerInput Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<PlayerInput>();
                }
                return instance;
            }
        }

        /// <summary>
        /// Returns null when no PlayerInput exists in the scene, so callers must handle null.
        /// </summary>
        public static InputActionReference PreviousTabActionReference
        {
            get
            {
                if (Instance == null)
                    return null;

                return Instance.previousTabActionReference;
            }
        }

        public static InputActionReference NextTabActionReference
        {
            get
            {
                if (Instance == null)
                    return null;

                return Instance.nextTabActionReference;
            }
        }

        /// <summary>
        /// Raised with the new scheme name after CurrentControlScheme and CurrentGamepad have been
        /// updated.
        /// </summary>
        public static System.Action<string> onControlsChanged;

        /// <summary>
        /// These four events are raised by the General map's LeftMouseButton and RightMouseButton
        /// actions regardless of scene or game state.
        /// </summary>
        public static System.Action onLeftMouseButtonDown;
        public static System.Action onRightMouseButtonDown;
        public static System.Action onLeftMouseButtonUp;
        public static System.Action onRightMouseButtonUp;
        public static System.Action onScroll;

        /// <summary>
        /// Reports whether a binding should show the opposite mouse button. Only while
        /// MouseButtonSwapped is set, a path of "&lt;Mouse&gt;/leftButton" yields RMBPath and true,
        /// and "&lt;Mouse&gt;/rightButton" yields LMBPath and true; any other binding, or no swap,
        /// returns false with value left empty.
        /// </summary>
        public static bool InvertMouseKeybind(InputBinding binding, out string value)
        {
            value = string.Empty;

            if (MouseButtonSwapped)
            {
                if (binding.effectivePath == LMBPath || binding.overridePath == LMBPath)
                {
                    value = RMBPath;
                    return true;
                }

                if (binding.effectivePath == RMBPath || binding.overridePath == RMBPath)
                {
                    value = LMBPath;
                    return true;
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// Order matters: Initialize fetches the PlayerInput component and action references that
        /// InitializeInputActions subscribes to.
        /// </summary>
        void Awake()
        {
            instance = this;
            Initialize();
            InitializeInputActions();
        }

        /// <summary>
        /// Undoes the subscriptions made in InitializeInputActions so handlers on the shared
        /// actions do not outlive this object.
        /// </summary>
        void OnDestroy()
        {
            RemoveInputActions();
        }

        /// <summary>
        /// GlobalUpdate runs first so the pointer-over-UI flag used by HandleInput in GameUpdate is
        /// from this frame; MainMenuUpdate and GameUpdate each decide themselves whether they
        /// apply.
        /// </summary>
        void Update()
        {
            if (CanUpdate())
            {
                GlobalUpdate();
                MainMenuUpdate();
                GameUpdate();
            }
        }

        /// <summary>
        /// Every update step needs EventSystem.current, so nothing runs in a frame without one.
        /// </summary>
        bool CanUpdate()
        {
            if (EventSystem.current == null)
                return false;

            return true;
        }

        /// <summary>
        /// Cached once per frame because HandleInput, Input_Build and Input_RadialMenu all need it
        /// and callbacks may run outside Update.
        /// </summary>
        bool isPointerOverGameObject;

        void GlobalUpdate()
        {
            isPointerOverGameObject = EventSystem.current.IsPointerOverGameObject();
        }

        /// <summary>
        /// Only runs with a map camera, application focus, the game unpaused, and neither console
        /// nor save/load panel open. The raycast always runs then, but camera movement needs a
        /// known scheme.
        /// </summary>
        void GameUpdate()
        {
            bool HasInitalizedCamera = HexMapcamera != null;
            bool Focused = Application.isFocused;
            if (HasInitalizedCamera && Focused)
            {
                if (!Settings.CurrentSettings.isPaused)
                {
                    if (!IsConsoleActive)
                    {
                        if (!IsSaveLoadPanelActive)
                        {
                            MousePosition = mousePositionReference.action.ReadValue<Vector2>();
                            HandleInput(MousePosition);
                            if (IsKeyboard || IsGamepad)
                            {
                                HandleCamera(MousePosition);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tracks pointer, scroll and drag state for the main menu and challenge editor, where
        /// HandleInput and HandleCamera have no game to act on.
        /// </summary>
        void MainMenuUpdate()
        {
            if (IsMainMenu || IsEditorScene)
            {
                if (Application.isFocused)
                {
                    MousePosition = mousePositionReference.action.ReadValue<Vector2>();
                    if (CurrentControlScheme == KeyboardMouseScheme)
                    {
                        MouseScrollWheelValue = mouseScrollWheel.action.ReadValue<Vector2>();
                    }
                    else if (IsGamepad && CurrentMouse != null)
                    {
                        // With a gamepad the position comes from CurrentMouse instead of the
                        // pointer action and scrolling is reported as zero.
                        MouseScrollWheelValue = Vector3.zero;
                        MousePosition = CurrentMouse.position.ReadValue();
                    }

                    // Example: pressed at (100, 100), pointer now at (100.5, 100), distance 0.5 >
                    // 0.1, so IsMouseDown turns true and stays true until release even if the
                    // pointer returns.
                    if (mouseDownPressed && Vector3.Distance(MouseDownPosition, MousePosition) > 0.1f)
                    {
                        IsMouseDown = true;
                    }
                }
            }
        }

        // Input

        [HeaderAttribute("Referenced Actions")]
        InputActionReference mousePositionReference;
        /// <summary>
        /// These references are filled in Initialize from InputActionReferencehelper, not from the
        /// inspector; mouseMovement supplies the per-frame delta used for click-rotation.
        /// </summary>
        InputActionReference mouseMovement;
        InputActionReference mouseScrollWheel;
        InputActionReference cameraMove;
        InputActionReference cameraZoom;
        InputActionReference cameraRotate;
        InputActionReference cameraClickRotate;
        InputActionReference cameraClickMove;
        InputActionReference cameraTilt;

        /// <summary>
        /// Cell found by the latest HandleInput raycast, or null on a miss; Build, Deselect and the
        /// radial menus act on it.
        /// </summary>
        HexCell currentHexCell;

        /// <summary>
        /// Activated means the click-move button is held, Active means the drag passed the
        /// threshold, and WasActiveLastTime records that a drag happened during the last press so
        /// the radial menu does not open on that release.
        /// </summary>
        bool clickMovementActivated;
        bool clickMovementActive;
        bool clickMovementWasActiveLastTime;

        /// <summary>
        /// Set when a Deselect release removed a preview; Input_RadialMenu reads and clears it so
        /// the same release does not also open the radial menu.
        /// </summary>
        bool deselectedLastTime;

        /// <summary>
        /// Carried across frames so SmoothDamp eases from the previous frame's movement toward the
        /// new input.
        /// </summary>
        Vector2 smoothedCamMovement;
        /// <summary>
        /// Pointer position at press time; once a drag is active it is advanced every frame so each
        /// frame moves by that frame's delta only.
        /// </summary>
        Vector2 clickMovementStartPosition;

        UnityEngine.InputSystem.PlayerInput playerInput;

        NotificationHistoryPanel notificationHistoryPanel;

        /// <summary>
        /// Set on mouse press in the main menu or editor; MainMenuUpdate turns it into IsMouseDown
        /// once the pointer moves.
        /// </summary>
        bool mouseDownPressed;

        /// <summary>
        /// Requires a UnityEngine.InputSystem.PlayerInput on the same GameObject; also wires the UI
        /// input module and camera and subscribes OnSceneStart to the game manager's initialization
        /// event.
        /// </summary>
        void Initialize()
        {
            GameManager.onPersistentInitializationComplete += OnSceneStart;
            playerInput = GetComponent<UnityEngine.InputSystem.PlayerInput>();
            playerInput.uiInputModule = FindObjectOfType<InputSystemUIInputModule>();
            playerInput.camera = Camera;

            mousePositionReference = InputActionReferencehelper.GetmMousePositionReferenceAction();
            mouseMovement = InputActionReferencehelper.GetMouseMovementAction();
            cameraMove = InputActionReferencehelper.GetCameraMoveAction();
            cameraZoom = InputActionReferencehelper.GetCameraZoomAction();
            cameraRotate = InputActionReferencehelper.GetCameraRotate();
            cameraClickRotate = InputActionReferencehelper.GetCameraClickRotate();
            cameraClickMove = InputActionReferencehelper.GetCameraClickMove();
            mouseScrollWheel = InputActionReferencehelper.GetMouseScrollWheelAction();
            cameraTilt = InputActionReferencehelper.GetCameraTilt();

            // The terrain mask includes water, so a keyboard-and-mouse raycast can pick a cell
            // over water too.
            terrainLayerMask = LayerMask.GetMask(TerraScape.Utilities.LayerSettings.terrainLayerName, TerraScape.Utilities.LayerSettings.waterLayerName);
            raycastLayerMask = LayerMask.GetMask(TerraScape.Utilities.LayerSettings.raycastHelperLayerName);

            // Applied once here; afterwards it reruns through the settings'
            // cursorBehaviourChangeEvent subscribed in InitializeInputActions.
            UpdateCursorBehaviour();
        }

        /// <summary>
        /// Runs after persistent initialization of each scene, refreshing the camera link and the
        /// main menu and editor flags.
        /// </summary>
        private void OnSceneStart()
        {
            // Calls each adjust method with a zero amount; any change comes only from what those
            // methods do beyond applying the delta.
            if (HexMapcamera != null)
            {
                HexMapcamera.AdjustPosition(Vector2.zero);
                HexMapcamera.AdjustRotation(0);
                HexMapcamera.AdjustZoom(0, false);
            }

            playerInput.camera = Camera;
            IsMainMenu = FindObjectOfType<MainMenu>() != null;
            IsEditorScene = FindObjectOfType<TerraScape.Challenges.Editor.ChallengeMapEditor>() != null;
        }


        /// <summary>
        /// Called by the Input System when the active scheme changes; updates the static scheme,
        /// logs the new device type and raises onControlsChanged.
        /// </summary>
        void OnControlsChanged(UnityEngine.InputSystem.PlayerInput playerInput)
        {
            if (BlockDeviceChange)
                return;

            // IsGamepad still reflects the old scheme here, so the centre highlight left by
            // gamepad play is removed before switching away.
            if (IsGamepad)
            {
                currentHexCell?.Highlight(false, Color.white, true);
            }

            CurrentControlScheme = playerInput.currentControlScheme;

            // Logs the type name of the current gamepad or keyboard for the new scheme.
            string type = IsGamepad ? Gamepad.current.GetType().Name : Keyboard.current.GetType().Name;
            Debug.Log("Input Device Changed: " + playerInput.currentControlScheme + " Type: " + type);
            CurrentGamepad = IsGamepad ? Gamepad.current : null;

            onControlsChanged?.Invoke(CurrentControlScheme);
        }

        /// <summary>
        /// Lookups pass false so a missing name yields null instead of throwing; the subscriptions
        /// below use the result directly, so each enum name must exist in the asset.
        /// </summary>
        InputAction GetInputAction(string name)
        {
            return playerInput.actions.FindAction(name, false);
        }

        InputActionMap GetInputActionMap(string name)
        {
            return playerInput.actions.FindActionMap(name, false);
        }

        /// <summary>
        /// Loads saved binding overrides as JSON before MouseButtonSwap.Initialize runs, and marks
        /// the static flag so later instances skip both steps.
        /// </summary>
        void InitializeKeybindOverrides()
        {
            if (!InitialzedBindingOverrides)
            {
                string keybindOverride = Settings.CurrentSettings.ReadCurrentRebinds();

                if (!string.IsNullOrEmpty(keybindOverride))
                {
                    playerInput.actions.LoadBindingOverridesFromJson(keybindOverride);
                }
                MouseButtonSwap mouseButtonSwap = GetComponent<MouseButtonSwap>();

                if (mouseButtonSwap != null)
                {
                    mouseButtonSwap.Initialize();
                }

                InitialzedBindingOverrides = true;
            }
        }


        /// <summary>
        /// Subscribes the scheme-change handler and snapshots the current scheme before overrides
        /// and double bindings are set up, then enables each map and attaches its handlers.
        /// </summary>
        void InitializeInputActions()
        {
            playerInput.onControlsChanged += OnControlsChanged;
            CurrentControlScheme = playerInput.currentControlScheme;
            PreventRebindDuplicates = preventRebindDuplicates;

            // Overrides are loaded before double bindings look up their actions, so both see the
            // same asset state.
            InitializeKeybindOverrides();
            InitializeDoubleBindings();

            Settings.CurrentSettings.cursorBehaviourChangeEvent += UpdateCursorBehaviour;

            #region General

            // The LeftMouseButton and RightMouseButton actions get two handlers each for performed
            // and canceled: these event relays here and the main-menu tracking in the Player
            // region.
            GetInputActionMap(InputActionMapHelper.General.ToString()).Enable();

            // Actions
            GetInputAction(InputActionHelper.LeftMouseButton.ToString()).performed += Input_LeftMouseButtonDown;
            GetInputAction(InputActionHelper.RightMouseButton.ToString()).performed += Input_RightMouseButtonDown;
            GetInputAction(InputActionHelper.LeftMouseButton.ToString()).canceled += Input_LeftMouseButtonUp;
            GetInputAction(InputActionHelper.RightMouseButton.ToString()).canceled += Input_RightMouseButtonUp;

            #endregion

            #region Player

            GetInputActionMap(InputActionMapHelper.Player.ToString()).Enable();

            // Actions
            GetInputAction(InputActionHelper.Build.ToString()).canceled += Input_Build;
            // Deselect uses both phases: started resets deselectedLastTime and the release does
            // the actual deselect.
            GetInputAction(InputActionHelper.Deselect.ToString()).started += Input_DeselectStarted;
            GetInputAction(InputActionHelper.Deselect.ToString()).canceled += Input_Deselect;
            GetInputAction(InputActionHelper.PreviewRotate.ToString()).performed += Input_PreviewRotate;
            GetInputAction(InputActionHelper.PreviewCycleVariant.ToString()).performed += Input_PreviewCycleVariant;
            GetInputAction(InputActionHelper.Console.ToString()).performed += Input_Console;
            
            // Press records the drag start point and release ends the drag; CalculateClickMovement
            // does the per-frame work in between.
            GetInputAction(InputActionHelper.CameraClickMove.ToString()).started += Input_CameraClickMoveStarted;
            GetInputAction(InputActionHelper.CameraClickMove.ToString()).canceled += Input_CameraClickMoveCanceled;
            
            GetInputAction(InputActionHelper.UpgradeKeep.ToString()).performed += Input_UpgradeKeep;
            GetInputAction(InputActionHelper.ToggleDeckSelection.ToString()).canceled += Input_ToggleDeckSelection;
            GetInputAction(InputActionHelper.Undo.ToString()).performed += Input_Undo;
            GetInputAction(InputActionHelper.Recycle.ToString()).performed += Input_ToggleRecycling;
            GetInputAction(InputActionHelper.SortCards.ToString()).performed += Input_SortCards;
            GetInputAction(InputActionHelper.UseOption1.ToString()).performed += Input_UseOption1;
            GetInputAction(InputActionHelper.UseOption2.ToString()).performed += Input_UseOption2;
            GetInputAction(InputActionHelper.UseOption3.ToString()).performed += Input_UseOption3;
            GetInputAction(InputActionHelper.UseOption4.ToString()).performed += Input_UseOption4;
            GetInputAction(InputActionHelper.UseOption5.ToString()).performed += Input_UseOption5;
            GetInputAction(InputActionHelper.UseOption6.ToString()).performed += Input_UseOption6;
            GetInputAction(InputActionHelper.UseOption7.ToString()).performed += Input_UseOption7;
            GetInputAction(InputActionHelper.UseOption8.ToString()).performed += Input_UseOption8;
            GetInputAction(InputActionHelper.UseOption9.ToString()).performed += Input_UseOption9;
            GetInputAction(InputActionHelper.UseOption10.ToString()).performed += Input_UseOption10;
            GetInputAction(InputActionHelper.Log.ToString()).performed += Input_ToggleLog;
            GetInputAction(InputActionHelper.ResetCamera.ToString()).performed += Input_ResetCamera;

            GetInputAction(InputActionHelper.ToggleGrid.ToString()).performed += Input_ToggleGrid;
            GetInputAction(InputActionHelper.ToggleCliffs.ToString()).performed += Input_ToggleCliffs;
            GetInputAction(InputActionHelper.ToggleResources.ToString()).performed += Input_ToggleResources;
            GetInputAction(InputActionHelper.ToggleBuildings.ToString()).performed += Input_ToggleBuildings;
            GetInputAction(InputActionHelper.ToggleCellState.ToString()).performed += Input_ToggleCellState;
            GetInputAction(InputActionHelper.ToggleSynergies.ToString()).performed += Input_ToggleSynergies;

            // Both radial menus open on release, which lets a double binding's hold action on the
            // same control suppress them.
            GetInputAction(InputActionHelper.RadialMenu.ToString()).canceled += Input_RadialMenu;
            GetInputAction(InputActionHelper.RadialMenuOverlays.ToString()).canceled += Input_RadialMenuOverlays;
            GetInputAction(InputActionHelper.UndoHold.ToString()).performed += Input_UndoHold;
            GetInputAction(InputActionHelper.Back.ToString()).canceled += Input_Back;
            GetInputAction(InputActionHelper.Credits.ToString()).canceled += Input_ToggleCredits;
            GetInputAction(InputActionHelper.GlossarySelection.ToString()).performed += Input_GlossarySelection;
            GetInputAction(InputActionHelper.RatingPanel.ToString()).canceled += Input_OpenRatingPanel;
            GetInputAction(InputActionHelper.MultiplayerLog.ToString()).performed += Input_ToggleMultiplayerLog;
            GetInputAction(InputActionHelper.CancelReconnectHold.ToString()).performed += Input_CancelReconnectHold;

            // Actions MouseButtonSwap
            GetInputAction(InputActionHelper.LeftMouseButton.ToString()).performed += Input_MouseButtonDown;
            GetInputAction(InputActionHelper.LeftMouseButton.ToString()).canceled += Input_MouseButtonUp;
            GetInputAction(InputActionHelper.RightMouseButton.ToString()).performed += Input_MouseButtonDown;
            GetInputAction(InputActionHelper.RightMouseButton.ToString()).canceled += Input_MouseButtonUp;

            #endregion

            #region UI

            GetInputActionMap(InputActionMapHelper.UI.ToString()).Enable();

            // Actions
            GetInputAction(InputActionHelper.Click.ToString()).performed += Input_Click;
            GetInputAction(InputActionHelper.Cancel.ToString()).performed += Input_Cancel;
            GetInputAction(InputActionHelper.Submit.ToString()).performed += Input_Submit;
            GetInputAction(InputActionHelper.Navigate.ToString()).performed += Input_Navigate;
            // HideNotification drives two handlers, hiding notifications and their filters from
            // one input.
            GetInputAction(InputActionHelper.HideNotification.ToString()).performed += Input_HideNotification;
            GetInputAction(InputActionHelper.HideNotification.ToString()).performed += Input_HideNotificationFilters;
            GetInputAction(InputActionHelper.HideUI.ToString()).performed += Input_HideUI;

            #endregion
        }

        /// <summary>
        /// Must detach exactly the handlers attached in InitializeInputActions; returns early when
        /// Initialize never set playerInput.
        /// </summary>
        void RemoveInputActions()
        {
            if (playerInput == null)
                return;

            // Unsubscribes from settings and scheme changes first so no callback reaches this
            // object while the rest is torn down.
            Settings.CurrentSettings.cursorBehaviourChangeEvent -= UpdateCursorBehaviour;
            playerInput.onControlsChanged -= OnControlsChanged;
            // Detaches the hold handlers of every double binding and resets their press flags.
            ClearDoubleBindings();

            // General
            GetInputAction(InputActionHelper.LeftMouseButton.ToString()).performed -= Input_LeftMouseButtonDown;
            GetInputAction(InputActionHelper.RightMouseButton.ToString()).performed -= Input_RightMouseButtonDown;
            GetInputAction(InputActionHelper.LeftMouseButton.ToString()).canceled -= Input_LeftMouseButtonUp;
            GetInputAction(InputActionHelper.RightMouseButton.ToString()).canceled -= Input_RightMouseButtonUp;

            // Player
            GetInputAction(InputActionHelper.Build.ToString()).canceled -= Input_Build;
            GetInputAction(InputActionHelper.Deselect.ToString()).started -= Input_DeselectStarted;
            GetInputAction(InputActionHelper.Deselect.ToString()).canceled -= Input_Deselect;
            GetInputAction(InputActionHelper.PreviewRotate.ToString()).performed -= Input_PreviewRotate;
            GetInputAction(InputActionHelper.PreviewCycleVariant.ToString()).performed -= Input_PreviewCycleVariant;
            GetInputAction(InputActionHelper.Console.ToString()).performed -= Input_Console;

            GetInputAction(InputActionHelper.CameraClickMove.ToString()).started -= Input_CameraClickMoveStarted;
            GetInputAction(InputActionHelper.CameraClickMove.ToString()).canceled -= Input_CameraClickMoveCanceled;

            GetInputAction(InputActionHelper.UpgradeKeep.ToString()).performed -= Input_UpgradeKeep;
            GetInputAction(InputActionHelper.ToggleDeckSelection.ToString()).canceled -= Input_ToggleDeckSelection;
            GetInputAction(InputActionHelper.Undo.ToString()).performed -= Input_Undo;
            GetInputAction(InputActionHelper.Recycle.ToString()).performed -= Input_ToggleRecycling;
            GetInputAction(InputActionHelper.SortCards.ToString()).performed -= Input_SortCards;
            GetInputAction(InputActionHelper.UseOption1.ToString()).performed -= Input_UseOption1;
            GetInputAction(InputActionHelper.UseOption2.ToString()).performed -= Input_UseOption2;
            GetInputAction(InputActionHelper.UseOption3.ToString()).performed -= Input_UseOption3;
            GetInputAction(InputActionHelper.UseOption4.ToString()).performed -= Input_UseOption4;
            GetInputAction(InputActionHelper.UseOption5.ToString()).performed -= Input_UseOption5;
            GetInputAction(InputActionHelper.UseOption6.ToString()).performed -= Input_UseOption6;
            GetInputAction(InputActionHelper.UseOption7.ToString()).performed -= Input_UseOption7;
            GetInputAction(InputActionHelper.UseOption8.ToString()).performed -= Input_UseOption8;
            GetInputAction(InputActionHelper.UseOption9.ToString()).performed -= Input_UseOption9;
            GetInputAction(InputActionHelper.UseOption10.ToString()).performed -= Input_UseOption10;
            GetInputAction(InputActionHelper.Log.ToString()).performed -= Input_ToggleLog;
            GetInputAction(InputActionHelper.ResetCamera.ToString()).performed -= Input_ResetCamera;

            GetInputAction(InputActionHelper.ToggleGrid.ToString()).performed -= Input_ToggleGrid;
            GetInputAction(InputActionHelper.ToggleCliffs.ToString()).performed -= Input_ToggleCliffs;
            GetInputAction(InputActionHelper.ToggleResources.ToString()).performed -= Input_ToggleResources;
            GetInputAction(InputActionHelper.ToggleBuildings.ToString()).performed -= Input_ToggleBuildings;
            GetInputAction(InputActionHelper.ToggleCellState.ToString()).performed -= Input_ToggleCellState;
            GetInputAction(InputActionHelper.ToggleSynergies.ToString()).performed -= Input_ToggleSynergies;

            GetInputAction(InputActionHelper.RadialMenu.ToString()).canceled -= Input_RadialMenu;
            GetInputAction(InputActionHelper.RadialMenuOverlays.ToString()).canceled -= Input_RadialMenuOverlays;
            GetInputAction(InputActionHelper.UndoHold.ToString()).performed -= Input_UndoHold;
            GetInputAction(InputActionHelper.Back.ToString()).canceled -= Input_Back;
            GetInputAction(InputActionHelper.Credits.ToString()).canceled -= Input_ToggleCredits;
            GetInputAction(InputActionHelper.GlossarySelection.ToString()).performed -= Input_GlossarySelection;
            GetInputAction(InputActionHelper.RatingPanel.ToString()).canceled -= Input_OpenRatingPanel;
            GetInputAction(InputActionHelper.MultiplayerLog.ToString()).performed -= Input_ToggleMultiplayerLog;
            GetInputAction(InputActionHelper.CancelReconnectHold.ToString()).performed -= Input_CancelReconnectHold;

            // Player MouseButtonSwap
            GetInputAction(InputActionHelper.LeftMouseButton.ToString()).performed -= Input_MouseButtonDown;
            GetInputAction(InputActionHelper.LeftMouseButton.ToString()).canceled -= Input_MouseButtonUp;
            GetInputAction(InputActionHelper.RightMouseButton.ToString()).performed -= Input_MouseButtonDown;
            GetInputAction(InputActionHelper.RightMouseButton.ToString()).canceled -= Input_MouseButtonUp;

            // UI
            GetInputAction(InputActionHelper.Click.ToString()).performed -= Input_Click;
            GetInputAction(InputActionHelper.Cancel.ToString()).performed -= Input_Cancel;
            GetInputAction(InputActionHelper.Submit.ToString()).performed -= Input_Submit;
            GetInputAction(InputActionHelper.Navigate.ToString()).performed -= Input_Navigate;
            GetInputAction(InputActionHelper.HideNotification.ToString()).performed -= Input_HideNotification;
            GetInputAction(InputActionHelper.HideNotification.ToString()).performed -= Input_HideNotificationFilters;
            GetInputAction(InputActionHelper.HideUI.ToString()).performed -= Input_HideUI;

        }

        /// <summary>
        /// Each member's ToString() must equal an action name in the asset. DoubleBinding fields
        /// store these values as integers through Unity serialization, so inserting or reordering
        /// members changes what saved double-binding settings refer to; Navigate = 4 leaves 3
        /// unused.
        /// </summary>
        public enum InputActionHelper
        {
            LeftMouseButton,                                    // General
            RightMouseButton,
            MiddleMouseButton,
            Navigate = 4,                           //UI
            Submit,
            Cancel,
            Point,
            Click,
            ScrollWheel,
            MiddleClick,
            RightClick,
            HideNotification,
            Build,                                  // Player
            Deselect,
            PreviewRotate,
            CameraMove,
            CameraMoveHorizontal,
            CameraMoveVertical,
            CameraClickMove,
            CameraRotate,
            CameraClickRotate,
            CameraZoom,
            Console,
            MousePosition,
            MouseMovement,                          //Player
            UpgradeKeep,
            ToggleDeckSelection,
            UseOption1,
            UseOption2,
            UseOption3,
            UseOption4,
            Log,
            Glossary,
            HideUI,
            ResetCamera,
            UseOption5,
            UseOption6,
            UseOption7,
            UseOption8,
            UseOption9,
            UseOption10,
            ToggleGrid,
            ToggleCellState,
            ToggleResources,
            Recycle,
            PreviewCycleVariant,
            RadialMenu,
            UndoHold,
            Back,
            Credits,
            GlossarySelection,
            RadialMenuOverlays,
            RatingPanel,
            SortCards,
            ToggleCliffs,
            ToggleBuildings,
            ToggleSynergies,
            MultiplayerLog,
            Undo,
            CancelReconnectHold,
        }

        /// <summary>
        /// Member names must equal the action map names, since they are passed to FindActionMap as
        /// strings.
        /// </summary>
        public enum InputActionMapHelper
        {
            General,
            Player,
            UI
        }

        /// <summary>
        /// Inspector-configured pair of a press action and a hold action. While the hold action is
        /// performed, CanBePressed is false; after it ends it turns true again one frame later, so
        /// press handlers that check it ignore a release that finished a hold.
        /// </summary>
        [Serializable]
        private sealed class DoubleBinding
        {

            /// <summary>
            /// Owning component, needed to start the one-frame release coroutine.
            /// </summary>
            PlayerInput playerInput;

            /// <summary>
            /// Dictionary key in doubleBindingTable, so lookups are by the press action type.
            /// </summary>
            public PlayerInput.InputActionHelper Type => pressActionType;

            public InputAction PressAction { get; private set; }
            public InputAction HoldAction { get; private set; }
            /// <summary>
            /// Starts true on Initialize and Clear, false from hold performed until the frame after
            /// hold cancel.
            /// </summary>
            public bool CanBePressed { get; private set; }

            [SerializeField]
            string name = string.Empty;
            [SerializeField]
            PlayerInput.InputActionHelper pressActionType = PlayerInput.InputActionHelper.Build;
            [SerializeField]
            PlayerInput.InputActionHelper holdActionType = PlayerInput.InputActionHelper.Build;

            /// <summary>
            /// Only the hold action is subscribed; the press action's handlers are subscribed by
            /// PlayerInput and consult CanBePressed through the table.
            /// </summary>
            public void Initialize(PlayerInput playerInput)
            {
                this.playerInput = playerInput;

                PressAction = playerInput.GetInputAction(pressActionType.ToString());
                HoldAction = playerInput.GetInputAction(holdActionType.ToString());

                HoldAction.performed += HoldActionPerformed;
                HoldAction.canceled += HoldActionCanceled;

                CanBePressed = true;
            }

            public void Clear()
            {
                HoldAction.performed -= HoldActionPerformed;
                HoldAction.canceled -= HoldActionCanceled;

                CanBePressed = true;
            }

            private void HoldActionPerformed(InputAction.CallbackContext obj)
            {
                CanBePressed = false;
            }

            /// <summary>
            /// The delay is needed because the press handlers fire on release too: holding then
            /// releasing cancels both actions in the same frame, and the press handler must still
            /// see false. Example: hold Build's button until the hold performs, release, Build's
            /// canceled handler skips, and the next frame presses work again.
            /// </summary>
            private void HoldActionCanceled(InputAction.CallbackContext obj)
            {
                playerInput.StartCoroutine(DelayedRelease());
            }

            /// <summary>
            /// Yielding null waits one frame before re-enabling presses.
            /// </summary>
            IEnumerator DelayedRelease()
            {
                yield return null;
                CanBePressed = true;
            }
        }

        /// <summary>
        /// Built once in InitializeDoubleBindings; Dictionary.Add throws if two settings share the
        /// same press action type.
        /// </summary>
        Dictionary<PlayerInput.InputActionHelper, DoubleBinding> doubleBindingTable = new Dictionary<PlayerInput.InputActionHelper, DoubleBinding>();

        [HeaderAttribute("Double Bindings")]
        [SerializeField]
        DoubleBinding[] doubleBindingsSettings;

        /// <summary>
        /// Each entry is initialized against this component before being added, so a table entry
        /// always has its actions resolved.
        /// </summary>
        void InitializeDoubleBindings()
        {
            for (int i = 0; i < doubleBindingsSettings.Length; i++)
            {
                doubleBindingsSettings[i].Initialize(this);
                doubleBindingTable.Add(doubleBindingsSettings[i].Type, doubleBindingsSettings[i]);
            }
        }

        /// <summary>
        /// Leaves the table filled; only the hold subscriptions are removed and the flags reset.
        /// </summary>
        void ClearDoubleBindings()
        {
            for (int i = 0; i < doubleBindingsSettings.Length; i++)
            {
                doubleBindingsSettings[i].Clear();
            }
        }

        /// <summary>
        /// Actions without a double binding can always be pressed.
        /// </summary>
        bool CanBePressed(InputActionHelper type)
        {
            if (doubleBindingTable.TryGetValue(type, out DoubleBinding value))
            {
                return value.CanBePressed;
            }
            return true;
        }

        /// <summary>
        /// Example: toggle 1, value 0.5, multiplier 0.5 gives 0.25 added per frame at an edge;
        /// toggle 0 gives 0 and disables edge scrolling. A locked-cursor setting confines the
        /// cursor to the window.
        /// </summary>
        void UpdateCursorBehaviour()
        {
            int edgeScrollingToggled = Settings.CurrentSettings.ReadCurrentEdgeScrollingToggled();
            float edgeScrollingValue = Settings.CurrentSettings.ReadCurrentEdgeScrollingValue();
            edgeScrollingSpeed = edgeScrollingToggled * edgeScrollingValue * edgeScrollingMultiplier;

            Cursor.lockState = Settings.CurrentSettings.ReadCurrentCursorLockedAsBoolean() ? CursorLockMode.Confined : CursorLockMode.None;
        }

        // Input

        void HandleInput(Vector2 mousePosition)
        {
            // Finds the cell the player targets and shows or hides the building preview there:
            // pointer ray on terrain for keyboard and mouse, screen-centre ray on the helper layer
            // for gamepads.
            if (Game.currentGame == null)
                return;

            // While the notification log is open, no raycast runs and the preview is hidden.
            if (!IsLogInUse)
            {
                Ray inputRay = new Ray();
                int layerMask = 0;

                if (IsKeyboard)
                {
                    // Returning here keeps currentHexCell from the previous frame, so Build and
                    // Deselect still see that cell while the pointer is over UI.
                    if (isPointerOverGameObject)
                    {
                        Game.currentGame.HidePreview(true);
                        return;
                    }

                    // When a mouse device is known, its own position replaces the passed pointer
                    // value.
                    if (CurrentMouse != null)
                    {
                        mousePosition = CurrentMouse.position.ReadValue();
                    }

                    inputRay = Camera.ScreenPointToRay(mousePosition);
                    layerMask = terrainLayerMask;
                }
                else if (IsGamepad)
                {
                    // Gamepads aim at the viewport centre (0.5, 0.5); the old cell's highlight is
                    // removed before the new raycast picks a cell.
                    inputRay = UnityEngine.Camera.main.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));
                    layerMask = raycastLayerMask;

                    currentHexCell?.Highlight(false, Color.black, true);
                }

                // Cleared before the raycast so a miss leaves no target cell.
                currentHexCell = null;

                if (Physics.Raycast(inputRay, out RaycastHit hit, Mathf.Infinity, layerMask))
                {
                    currentHexCell = Game.currentGame.hexGrid.GetCell(hit.point);

                    // A ghost cell is kept as currentHexCell but treated as a miss: no highlight
                    // and the preview is hidden.
                    if (currentHexCell != null && !currentHexCell.IsGhostCell)
                    {
                        if (IsGamepad)
                        {
                            currentHexCell.Highlight(true, gamepadCenterHighlight, true);
                        }

                        Game.currentGame.ShowOrHideCurrentPreview(currentHexCell);
                        return;
                    }

                    Game.currentGame.HidePreview(false);
                }
            }
            else
            {
                Game.currentGame.HidePreview(true);
            }
        }

        /// <summary>
        /// Movement runs even while the camera is resetting; zoom and both rotations wait until the
        /// reset ends.
        /// </summary>
        void HandleCamera(Vector2 mousePosition)
        {
            MoveCamera(mousePosition);

            if (!HexMapcamera.IsResetting)
            {
                ZoomCamera();
                RotateCamera();
                CameraClickRotation();
            }
        }

        /// <summary>
        /// Returns whether the camera is moving after this frame's input; skipped entirely while a
        /// gamepad holds the click-rotate tilt.
        /// </summary>
        bool MoveCamera(Vector2 mousePosition)
        {
            if (GamepadIsCameraTilting())
            {
                return false;
            }

            Vector2 inputValue;

            // Keyboard input is normalized so diagonals are not faster, e.g. (1, 1) becomes about
            // (0.707, 0.707); stick input keeps its magnitude for analog speed.
            if (IsGamepad)
            {
                inputValue = cameraMove.action.ReadValue<Vector2>();
            }
            else
            {
                inputValue = cameraMove.action.ReadValue<Vector2>().normalized;
            }

            if (debugLogs && !inputValue.Equals(Vector2.zero))
            {
                Debug.LogFormat("INPUT: Cam Movement {0}", inputValue);
            }

            Vector2 tempVector = Vector2.zero;
            // tempVector starts at zero each call, so SmoothDamp keeps no velocity between frames
            // and smoothing rests only on the stored smoothedCamMovement.
            smoothedCamMovement = Vector2.SmoothDamp(smoothedCamMovement, inputValue, ref tempVector, smoothCamSpeed);

            // The scaled value is stored and becomes next frame's SmoothDamp start.
            smoothedCamMovement *= moveMapSpeed;

            // Captured before any adjustment so a change from still to moving can be detected
            // below.
            bool lastFrameMovingValue = HexMapcamera.IsMoving;

            if (CurrentControlScheme == KeyboardMouseScheme)
            {
                // Edge and drag movement are added after scaling, so moveMapSpeed does not affect
                // them, and they are also carried into next frame's smoothing.
                smoothedCamMovement += CalculateEdgeScrolling(mousePosition, edgeSize) + CalculateClickMovement(mousePosition);
            }
            else if (CurrentControlScheme == GamepadScheme && gamepadEdgeScrolling)
            {
                // Gamepad edge scrolling reads the mouse device position and uses the gamepad
                // cursor's padding instead of edgeSize.
                mousePosition = CurrentMouse.position.ReadValue();
                smoothedCamMovement += CalculateEdgeScrolling(mousePosition, GamepadCursor.Instance.EdgeScrollPadding) + CalculateClickMovement(mousePosition);
            }

            // Position is applied for keyboard and mouse, and for a gamepad only while
            // click-rotate is not held.
            if (CurrentControlScheme == KeyboardMouseScheme || (CurrentControlScheme == GamepadScheme && cameraClickRotate.action.ReadValue<float>() != 1))
            {
                HexMapcamera.AdjustPosition(smoothedCamMovement);
            }

            // Close radial menu since camera move
            if (!lastFrameMovingValue && HexMapcamera.IsMoving)
            {
                RadialPanel.Instance?.Close();
            }

            // Reports the camera's moving state, which also includes motion not caused by this
            // call.
            return HexMapcamera.IsMoving;
        }

        /// <summary>
        /// Applies the y axis of the zoom action with the scheme's speed and returns whether there
        /// was any zoom input.
        /// </summary>
        bool ZoomCamera()
        {
            bool lastFrameMovingValue = HexMapcamera.IsMoving;

            Vector2 inputValue = cameraZoom.action.ReadValue<Vector2>();

            if (IsKeyboard)
            {
                HexMapcamera.AdjustZoom(inputValue.y * mouseZoomSpeed, true);
            }
            else
            {
                HexMapcamera.AdjustZoom(inputValue.y * gamepadZoomSpeed, true);
            }

            // Close radial menu since camera move
            if (!lastFrameMovingValue && HexMapcamera.IsMoving)
            {
                RadialPanel.Instance?.Close();
            }

            // True when zoom input was non-zero, regardless of whether the camera moved.
            return inputValue.y != 0;
        }

        /// <summary>
        /// Returns whether rotate input was non-zero even for gamepads, where it is not applied;
        /// gamepad rotation comes from the tilt stick in CameraClickRotation.
        /// </summary>
        bool RotateCamera()
        {
            bool lastFrameMovingValue = HexMapcamera.IsMoving;

            float inputValue = cameraRotate.action.ReadValue<float>();

            if (CurrentControlScheme == KeyboardMouseScheme)
            {
                HexMapcamera.AdjustRotation(inputValue * cameraRotationSpeed);
            }

            // Close radial menu since camera move
            if (!lastFrameMovingValue && HexMapcamera.IsMoving)
            {
                RadialPanel.Instance?.Close();
            }

            return inputValue != 0;
        }

        /// <summary>
        /// With click-rotate held (value exactly 1), mouse delta x rotates and y changes the camera
        /// angle; otherwise a gamepad uses the tilt stick at eight times the speed with both axes
        /// negated. Returns whether click-rotate is held.
        /// </summary>
        bool CameraClickRotation()
        {
            bool lastFrameMovingValue = HexMapcamera.IsMoving;

            float inputValue = cameraClickRotate.action.ReadValue<float>();

            if (inputValue == 1)
            {
                Vector2 mousePosition = mouseMovement.action.ReadValue<Vector2>();
                float rotationSpeed = cameraRotationClickSpeed;

                if (InvertX)
                {
                    mousePosition = new Vector2(-mousePosition.x, mousePosition.y);
                }

                if (InvertY)
                {
                    mousePosition = new Vector2(mousePosition.x, -mousePosition.y);
                }

                // Example: delta (5, -2) at speed 0.1 with no inversion rotates by 0.5 and changes
                // the angle by -0.2.
                HexMapcamera.AdjustRotation(mousePosition.x * rotationSpeed);
                HexMapcamera.AdjustAngle(mousePosition.y * rotationSpeed);
            }
            else if (IsGamepad)
            {
                Vector2 mousePosition = cameraTilt.action.ReadValue<Vector2>();
                // Example: speed 0.1 becomes 0.8, so stick x 0.5 rotates by -0.4 after the
                // negation below.
                float rotationSpeed = cameraRotationClickSpeed * 8;
                if (InvertX)
                {
                    mousePosition = new Vector2(-mousePosition.x, mousePosition.y);
                }

                if (InvertY)
                {
                    mousePosition = new Vector2(mousePosition.x, -mousePosition.y);
                }

                HexMapcamera.AdjustRotation(-mousePosition.x * rotationSpeed);
                HexMapcamera.AdjustAngle(-mousePosition.y * rotationSpeed);
            }

            // Close radial menu since camera move
            if (!lastFrameMovingValue && HexMapcamera.IsMoving)
            {
                RadialPanel.Instance?.Close();
            }

            return inputValue == 1;
        }

        /// <summary>
        /// True only for gamepads with the click-rotate control fully pressed; MoveCamera then does
        /// not move the camera so the stick can tilt it instead.
        /// </summary>
        bool GamepadIsCameraTilting()
        {
            if (cameraClickRotate.action.ReadValue<float>() == 1 && IsGamepad)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Adds edgeScrollingSpeed per axis when the pointer is inside the padding band. Example:
        /// width 1920, padding 10, x = 1915 gives +speed on x, x = 5 gives -speed; a corner moves
        /// on both axes. Screen y counts up from the bottom, so the top edge gives +y.
        /// </summary>
        Vector2 CalculateEdgeScrolling(Vector2 mousePosition, float padding)
        {
            Vector2 edgePosition = new Vector2();
            // No edge scrolling while the click-move button is held, so a drag near the border
            // does not also scroll.
            if (!clickMovementActivated)
            {
                if (mousePosition.x > Screen.width - padding)
                {
                    edgePosition.x += edgeScrollingSpeed;
                }
                else if (mousePosition.x < padding)
                {
                    edgePosition.x -= edgeScrollingSpeed;
                }

                if (mousePosition.y > Screen.height - padding)
                {
                    edgePosition.y += edgeScrollingSpeed;
                }
                else if (mousePosition.y < padding)
                {
                    edgePosition.y -= edgeScrollingSpeed;
                }
            }
            return edgePosition;
        }

        /// <summary>
        /// Returns this frame's drag movement while the click-move button is fully pressed. Before
        /// the threshold the start stays at the press point, so the check measures total drift from
        /// there; once active the drag stays active until release.
        /// </summary>
        Vector2 CalculateClickMovement(Vector2 mousePosition)
        {
            Vector2 clickPosition = new Vector2();

            float inputValue = cameraClickMove.action.ReadValue<float>();

            if (clickMovementActivated && inputValue == 1)
            {
                // A map grab value of 0 is treated as not loaded yet and is read from the saved
                // settings.
                if (Settings.CurrentSettings.currentMapGrabValue == 0)
                {
                    Settings.CurrentSettings.SetMapGrabValue(Settings.CurrentSettings.ReadCurrentMapGrabValue());
                }

                if (Vector3.Distance(clickMovementStartPosition, mousePosition) > clickMovementThreshhold)
                {
                    clickMovementActive = true;
                    clickMovementWasActiveLastTime = true;
                }

                if (clickMovementActive)
                {
                    // Sign is opposite to pointer motion so the map follows the cursor. Example:
                    // start (500, 300), pointer (490, 300), speed 0.01, grab 1 gives x = 10 × 0.01
                    // = 0.1.
                    clickPosition.x = (clickMovementStartPosition.x - mousePosition.x) * mouseMoveMapSpeed * Settings.CurrentSettings.currentMapGrabValue;
                    clickPosition.y = (clickMovementStartPosition.y - mousePosition.y) * mouseMoveMapSpeed * Settings.CurrentSettings.currentMapGrabValue;
                    // Advancing the start point makes the next frame measure only new movement.
                    clickMovementStartPosition = mousePosition;

                    if (debugLogs)
                    {
                        Debug.LogFormat("INPUT: CalculateClickMovement {0}  - {1} = {2}", mousePosition, mousePosition, clickPosition);
                    }
                }
            }
            return clickPosition;
        }

        /// <summary>
        /// Relays the General map's mouse buttons as static events without any game or UI checks.
        /// </summary>
        void Input_LeftMouseButtonDown(InputAction.CallbackContext context)
        {
            if (debugLogs)
            {
                Debug.LogFormat("INPUT: LeftMouseButtonDown\n{0}", context);
            }

            onLeftMouseButtonDown?.Invoke();
        }

        void Input_RightMouseButtonDown(InputAction.CallbackContext context)
        {
            if (debugLogs)
            {
                Debug.LogFormat("INPUT: RightMouseButtonDown\n{0}", context);
            }
            onRightMouseButtonDown?.Invoke();
        }

        void Input_LeftMouseButtonUp(InputAction.CallbackContext context)
        {
            if (debugLogs)
            {
                Debug.LogFormat("INPUT: LeftMouseButtonUp\n{0}", context);
            }
            onLeftMouseButtonUp?.Invoke();
        }

        void Input_RightMouseButtonUp(InputAction.CallbackContext context)
        {
            if (debugLogs)
            {
                Debug.LogFormat("INPUT: RightMouseButtonUp\n{0}", context);
            }
            onRightMouseButtonUp?.Invoke();
        }

        /// <summary>
        /// Builds on release of the Build control. Keyboard and mouse need keyboard actions
        /// enabled, the pointer off UI and the log closed; gamepads need the preview panel present,
        /// no place cooldown, and no hold on a double binding.
        /// </summary>
        void Input_Build(InputAction.CallbackContext context)
        {
            if (debugLogs)
            {
                Debug.LogFormat("INPUT: Build\n{0}", context);
            }

            if (Game.currentGame != null)
            {
                if (IsKeyboard)
                {
                    if (!Settings.CurrentSettings.keyboardActionsDisabled && !isPointerOverGameObject && !IsLogInUse)
                    {
                        Game.currentGame.TryBuild(currentHexCell);
                    }
                }
                else if (IsGamepad)
                {
                    if (UiManager.TryGetPanel(out BuildingPreviewPanel panel))
                    {
                        if (!panel.HasPlaceCooldown && CanBePressed(InputActionHelper.Build))
                        {
                            Game.currentGame.TryBuild(currentHexCell);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only when a preview exists, clears deselectedLastTime so the coming release can record a
        /// fresh deselect.
        /// </summary>
        void Input_DeselectStarted(InputAction.CallbackContext context)
        {
            if (debugLogs)
            {
                Debug.LogFormat("INPUT: Deselect Started\n{0}", context);
            }

            if (Game.currentGame != null && !Settings.CurrentSettings.keyboardActionsDisabled && !clickMovementActive)
            {
                if (Game.currentGame.HasBuildingPreview)
                {
                    deselectedLastTime = false;
                }
            }
        }

        /// <summary>
        /// Deselects on release unless a double binding's hold ended on it or a map drag is in
        /// progress, and flags the deselect for Input_RadialMenu.
        /// </summary>
        void Input_Deselect(InputAction.CallbackContext context)
        {
            if (debugLogs)
            {
                Debug.LogFormat("INPUT: Deselect\n{0}", context);
            }

            if (Game.currentGame != null && !Settings.CurrentSettings.keyboardActionsDisabled)
            {
                if (CanBePressed(InputActionHelper.Deselect))
                {
                    if (!clickMovementActive)
                    {
                        if (Game.currentGame.HasBuildingPreview)
                        {
                            Game.currentGame.DeselectPreview(currentHexCell, true);
                            deselectedLastTime = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rotates the preview by the action value truncated to an int: 1.0 gives 1, -1.0 gives -1,
        /// and 0.5 gives 0.
        /// </summary>
        void Input_PreviewRotate(InputAction.CallbackContext context)
        {
            if (debugLogs)
            {
                Debug.LogFormat("INPUT: PreviewRotate\n{0}", context);
            }

            if (Game.currentGame != null && !Settings.CurrentSettings.keyboardActionsDisabled)
            {
                if (Game.currentGame.HasBuildingPreview)
                {
                    int value = (int)context.ReadValue<float>();
                    Game.currentGame.RotatePreview(value);
                }
            }
        }

        /// <summary>
        /// The second branch is reached with a game when keyboard actions are disabled, and still
        /// lets a gamepad cycle the preview variant.
        /// </summary>
        void Input_PreviewCycleVariant(InputAction.CallbackContext context)
        {
            if (debugLogs)
            {
                Debug.LogFormat("INPUT: PreviewCycleVariant\n{0}", context);
            }

            if (Game.currentGame != null && !Settings.CurrentSettings.keyboardActionsDisabled)
            {
                if (Game.currentGame.HasBuildingPreview)
                {
                    Game.currentGame.CycleVariantInPreview();
                }
            }
            else if (Game.currentGame != null && IsGamepad)
            {
                if (Game.currentGame.HasBuildingPreview)
                {
                    Game.currentGame.CycleVariantInPreview();
                }
            }
        }

        void Input_Console(InputAction.CallbackContext context)
        {
            if (debugLogs)
            {
                Debug.LogFormat("INPUT: Console\n{0}", context);
            }

            if (Game.currentGame != null)
            {
                Game.currentGame.gameMenu.ToggleNextConsoleView();
            }
        }

        /// <summary>
        /// Records the pointer at press time and clears the drag flag from the previous press.
        /// </summary>
        void Input_CameraClickMoveStarted(InputAction.CallbackContext context)
        {
            if (debugLogs)
            {
                Debug.LogFormat("INPUT: CameraClickMove - started\n{0}", context);
            }
            clickMovementActivated = true;
            clickMovementWasActiveLastTime = false;
            clickMovementStartPosition = mousePositionReference.action.ReadValue<Vector2>();
        }

        /// <summary>
        /// Leaves clickMovementWasActiveLastTime set so the radial menu handler on the same release
        /// knows a drag happened.
        /// </summary>
        void Input_CameraClickMoveCanceled(InputAction.CallbackContext context)
        {
            if (debugLogs)
            {
                Debug.LogFormat("INPUT: CameraClickMove - canceled\n{0}", context);
            }
            clickMovementActivated = false;
            clickMovementActive = false;
        }

        /// <summary>
        /// Selects the keep button only while all UI elements are shown and its panel is active.
        /// </summary>
        void Input_UpgradeKeep(InputAction.CallbackContext context)
        {
            if (debugLogs)
            {
                Debug.LogFormat("INPUT: Input_UpgradeKeep - performed\n{0}", context);
            }

            if (Game.currentGame != null && Game.currentGame.gameMenu.ShowAllUiElements)
            {
                if (!Settings.CurrentSettings.keyboardActionsDisabled)
                {
                    if (UiManager.TryGetPanel(out KeepButtonPanel value))
                    {
                        if (value.gameObject.activeSelf)
                        {
                            Game.currentGame.gameMenu.KeepButtonSelect();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same logic as Input_UndoHold: undoes only in a game, with the escape menu closed and an
        /// undo available.
        /// </summary>
        void Input_Undo(InputAction.CallbackContext context)
        {
            if (debugLogs)
            {
                Debug.LogFormat("INPUT: Input_Undo - performed\n{0}", context);
            }

            if (Game.currentGame != null && !IsEscapeMenuActive)
            {
                if (Game.currentGame.CanUndo())
                {
                    Game.currentGame.UndoLastPlayerAction();
                }
            }
        }

        /// <summary>
        /// With a gamepad and the buildings panel last active, recycles the selected card; if the
        /// selection has no CardButton nothing happens. Otherwise in a game it recycles the current
        /// item and closes the radial menu.
        /// </summary>
        void Input_ToggleRecycling(InputAction.CallbackContext context)
        {
            if (debugLogs)
            {
                Debug.LogFormat("INPUT: Input_ToggleRecycling - performed\n{0}", context);
            }

            if (IsGamepad && UiManager.IsLastActivePanelOfType<BuildingsPanel>())
            {
                CardButton cardButton = SelectionManager.Selection.GetComponent<CardButton>();
                if (cardButton != null)
                {
                    cardButton.Recyle(1);
                    return;
                }
            }
            else if (Game.currentGame != null && !Settings.CurrentSettings.keyboardActionsDisabled)
            {
                Game.currentGame.TryRecycleCurrent();
                RadialPanel.Instance?.Close();
            }
        }

        /// <summary>
        /// Runs on release. When the multiplayer panel shows its next-turn button, the press ends
        /// the turn instead of opening the deck selection.
        /// </summary>
        void Input_ToggleDeckSelection(InputAction.CallbackContext context)
        {
            if (debugLogs)
            {
                Debug.LogFormat("INPUT: Input_ToggleDeckSelection - performed\n{0}", context);
            }
            if (Game.currentGame == null)
                return;

            if (Game.currentGame != null && Game.currentGame.gameMenu.ShowAllUiElements)
            {
                if (!Settings.CurrentSettings.keyboardActionsDisabled)
                {
                    if (UiManager.TryGetPanel(out DeckButtonPanel value))
                    {
                        if (value.gameObject.activeSelf)
                        {
                            if (CanBePressed(InputActionHelper.ToggleDeckSelection))
                            {
                                if (IsKeyboard)
                                {
                                    if (Settings.CurrentSettings.keyboardActionsDisabled)
                                        return;
                                }

                                // Go to Next Turn
                                if (UiManager.TryGetPanel(out IngameMultiplayerPanel multiplayerPanel))
                                {
                                    if (multiplayerPanel.IsNextTurnButtonActive)
                                    {
                                        multiplayerPanel.OnEndTurnButtonClicked();
                                        return;
                                    }
                                }

                                Game.currentGame.gameMenu.DeckButtonPanelSelect();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sorting is ignored once the game is over or keyboard actions are disabled.
        /// </summary>
        void Input_SortCards(InputAction.CallbackContext context)
        {
            if (debugLogs)
            {
                Debug.LogFormat("INPUT: Input_SortCards - performed\n{0}", context);
            }

            if (Game.currentGame != null && !Settings.CurrentSettings.isOver && !Settings.CurrentSettings.keyboardActionsDisabled)
            {
                Game.currentGame.gameMenu.SortCards();
            }
        }

        /// <summary>
        /// The ten UseOption handlers map option N to zero-based index N - 1 for OptionSelection.
        /// </summary>
        void Input_UseOption1(InputAction.CallbackContext context)
        {
            if (debugLogs)
            {
                Debug.LogFormat("INPUT: Input_UseOption1 - performed\n{0}", context);
            }
            OptionSelection(0);
        }

        void Input_UseOption2(InputAction.CallbackContext context)
        {
            if (debugLogs)
            {
                Debug.LogFormat("INPUT: Input_UseOption2 - performed\n{0}", context);
            }
            OptionSelection(1);
        }

        void Input_UseOption3(InputAction.CallbackContext context)
        {
            if (debugLogs)
            {
                Debug.LogFormat("INPUT: Input_UseOption3 - performed\n{0}", context);
            }
            OptionSelection(2);
        }

        void Input_UseOption4(InputAction.CallbackContext context)
        {
            if (debugLogs)
            {
                Debug.LogFormat("INPUT: Input_UseOption4 - performed\n{0}", context);
            }
            OptionSelection(3);
        }

        void Input_UseOption5(InputAction.CallbackContext context)
        {
            if (debugLogs)
            {
                Debug.LogFormat("INPUT: Input_UseOption4 - performed\n{0}", context);
            }
            OptionSelection(4);
        }

        void Input_UseOption6(InputAction.CallbackContext context)
        {
            if (debugLogs)
            {
                Debug.LogFormat("INPUT: Input_UseOption4 - performed\n{0}", context);
            }
            OptionSelection(5);
        }

        void Input_UseOption7(InputAction.CallbackContext context)
        {
            if (debugLogs)
            {
                Debug.LogFormat("INPUT: Input_UseOption4 - performed\n{0}", context);
            }
            OptionSelection(6);
        }

        void Input_UseOption8(InputAction.CallbackContext context)
        {
            if (debugLogs)
            {
                Debug.LogFormat("INPUT: Input_UseOption4 - performed\n{0}", context);
            }
            OptionSelection(7);
        }

        void Input_UseOption9(InputAction.CallbackContext context)
        {
            if (debugLogs)
            {
                Debug.LogFormat("INPUT: Input_UseOption4 - performed\n{0}", context);
            }
            OptionSelection(8);
        }

        void Input_UseOption10(InputAction.CallbackContext context)
        {
            if (debugLogs)
            {
                Debug.LogFormat("INPUT: Input_UseOption4 - performed\n{0}", context);
            }
            OptionSelection(9);
        }

        /// <summary>
        /// Closes the radial menu, then picks a deck by index when deck selection is open,
        /// otherwise the card at that sorted index; a null card is skipped.
        /// </summary>
        void OptionSelection(int index)
        {
            if (Game.currentGame != null)
            {
                if (!Settings.CurrentSettings.isOver && Game.currentGame.gameMenu.ShowAllUiElements)
                {
                    if (!Settings.CurrentSettings.keyboardActionsDisabled)
                    {
                        RadialPanel.Instance?.Close();

                        if (!Game.currentGame.gameMenu.IsDeckSelectionActive())
                        {
                            // A null result means no card at that sorted index, so tooltips stay
                            // and nothing is selected.
                            CardButton cardButton = Game.currentGame.gameMenu.GetBuildingCardButtonBySortedIndex(index);
                            if (cardButton != null)
                            {
                                TooltipPanel.Instance.HideTooltip(null);
                                Game.currentGame.gameMenu.HideWorldTooltip();
                                cardButton.SelectCard();
                            }
                        }
                        else
                        {
                            Game.currentGame.gameMenu.SelectDeck(index);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Toggles the notification panel whose state also drives IsLogInUse.
        /// </summary>
        void Input_ToggleLog(InputAction.CallbackContext context)
        {
            if (Game.currentGame != null)
            {
                if (!Settings.CurrentSettings.keyboardActionsDisabled)
                {
                    if (debugLogs)
                    {
                        Debug.LogFormat("INPUT: Input_ToggleLog - performed\n{0}", context);
                    }

                    Game.currentGame.gameMenu.ToggleNotificationPanel();
                }
            }
        }

        /// <summary>
        /// Bound to both mouse buttons; only in the main menu or editor with keyboard and mouse
        /// does it record the press point for drag detection in MainMenuUpdate.
        /// </summary>
        void Input_MouseButtonDown(InputAction.CallbackContext context)
        {
            if (IsGamepad)
                return;

            if (IsMainMenu || IsEditorScene)
            {
                mouseDownPressed = true;

                MouseDownPosition = mousePositionReference.action.ReadValue<Vector2>();
            }
        }

        /// <summary>
        /// Clears both the pressed flag and the derived drag flag together.
        /// </summary>
        void Input_MouseButtonUp(InputAction.CallbackContext context)
        {
            if (IsGamepad)
                return;

            if (IsMainMenu || IsEditorScene)
            {
                IsMouseDown = mouseDownPressed = false;
            }
        }

        /// <summary>
        /// Each overlay handler toggles one MapOverlayManager overlay when a game runs and keyboard
        /// actions are enabled.
        /// </summary>
        void Input_ToggleGrid(InputAction.CallbackContext context)
        {
            if (Game.currentGame != null)
            {
                if (!Settings.CurrentSettings.keyboardActionsDisabled)
                {
                    MapOverlayManager.ToggleOverlay(MapOverlayManager.OverlayType.Grid);
                }
            }
        }

        void Input_ToggleCliffs(InputAction.CallbackContext context)
        {
            if (Game.currentGame != null)
            {
                if (!Settings.CurrentSettings.keyboardActionsDisabled)
                {
                    MapOverlayManager.ToggleOverlay(MapOverlayManager.OverlayType.Cliffs);
                }
            }
        }

        void Input_ToggleResources(InputAction.CallbackContext context)
        {
            if (Game.currentGame != null)
            {
                if (!Settings.CurrentSettings.keyboardActionsDisabled)
                {
                    MapOverlayManager.ToggleOverlay(MapOverlayManager.OverlayType.Resources);
                }
            }
        }

        void Input_ToggleBuildings(InputAction.CallbackContext context)
        {
            if (Game.currentGame != null)
            {
                if (!Settings.CurrentSettings.keyboardActionsDisabled)
                {
                    MapOverlayManager.ToggleOverlay(MapOverlayManager.OverlayType.Buildings);
                }
            }
        }

        /// <summary>
        /// The cell-state action toggles the BuildingSpots overlay.
        /// </summary>
        void Input_ToggleCellState(InputAction.CallbackContext context)
        {
            if (Game.currentGame != null)
            {
                if (!Settings.CurrentSettings.keyboardActionsDisabled)
                {
                    MapOverlayManager.ToggleOverlay(MapOverlayManager.OverlayType.BuildingSpots);
                }
            }
        }

        /// <summary>
        /// The synergies action toggles the BuildingMode overlay.
        /// </summary>
        void Input_ToggleSynergies(InputAction.CallbackContext context)
        {
            if (Game.currentGame != null)
            {
                if (!Settings.CurrentSettings.keyboardActionsDisabled)
                {
                    MapOverlayManager.ToggleOverlay(MapOverlayManager.OverlayType.BuildingMode);
                }
            }
        }

        void Input_ToggleCellStateHold(InputAction.CallbackContext context)
        {
            if (Game.currentGame != null)
            {
                if (!Settings.CurrentSettings.keyboardActionsDisabled)
                {
                    MapOverlayManager.ToggleOverlay(MapOverlayManager.OverlayType.BuildingSpots);
                }
            }
        }

        void Input_ToggleCellStateCancel(InputAction.CallbackContext context)
        {
            if (Game.currentGame != null)
            {
                if (!Settings.CurrentSettings.keyboardActionsDisabled)
                {
                    MapOverlayManager.ToggleOverlay(MapOverlayManager.OverlayType.BuildingSpots);
                }
            }
        }

        void Input_ToggleResourcesHold(InputAction.CallbackContext context)
        {
            if (Game.currentGame != null)
            {
                if (!Settings.CurrentSettings.keyboardActionsDisabled)
                {
                    MapOverlayManager.ToggleOverlay(MapOverlayManager.OverlayType.Resources);
                }
            }
        }

        void Input_ToggleResourcesCancel(InputAction.CallbackContext context)
        {
            if (Game.currentGame != null)
            {
                if (!Settings.CurrentSettings.keyboardActionsDisabled)
                {
                    MapOverlayManager.ToggleOverlay(MapOverlayManager.OverlayType.Resources);
                }
            }
        }

        /// <summary>
        /// Runs on release. Keyboard and mouse opens the marker menu at the pointer when it is
        /// closed, nothing is being dragged, the camera is still, no preview exists and the pointer
        /// is off UI; an open menu is closed when no preview exists. Gamepads open the marker menu
        /// at the targeted cell.
        /// </summary>
        void Input_RadialMenu(InputAction.CallbackContext context)
        {
            if (debugLogs)
            {
                Debug.LogFormat("INPUT: RadialMenu\n{0}", context);
            }

            if (IsKeyboard)
            {
                if (Game.currentGame != null)
                {
                    if (!Settings.CurrentSettings.keyboardActionsDisabled)
                    {
                        if (RadialPanel.Instance && !RadialPanel.Instance.isActive)
                        {
                            // if not any other click movements

                            if (!clickMovementActive && !HexMapcamera.IsMoving && !Game.currentGame.HasBuildingPreview && !isPointerOverGameObject)
                            {
                                // Checks whether the released control also drives CameraClickMove
                                // or Deselect by comparing control references.
                                bool cameraClickMove = false;
                                foreach (InputControl device in GetInputAction(InputActionHelper.CameraClickMove.ToString()).controls)
                                {
                                    if (device == context.control)
                                    {
                                        cameraClickMove = true;
                                        break;
                                    }
                                }

                                bool deselect = false;
                                foreach (InputControl device in GetInputAction(InputActionHelper.Deselect.ToString()).controls)
                                {
                                    if (device == context.control)
                                    {
                                        deselect = true;
                                        break;
                                    }
                                }

                                if (cameraClickMove || deselect)
                                {
                                    // If that press ended a drag or a deselect the menu stays
                                    // closed; the flags are cleared afterwards so the next plain
                                    // release opens it.
                                    if (!clickMovementWasActiveLastTime && !deselectedLastTime)
                                    {
                                        MousePosition = mousePositionReference.action.ReadValue<Vector2>();
                                        RadialPanel.Instance?.Open(currentHexCell, MousePosition, RadialMenuContentType.Marker);
                                    }

                                    if (cameraClickMove)
                                    {
                                        clickMovementWasActiveLastTime = false;
                                    }

                                    if (deselect)
                                    {
                                        deselectedLastTime = false;
                                    }
                                }
                                else
                                {
                                    MousePosition = mousePositionReference.action.ReadValue<Vector2>();
                                    RadialPanel.Instance?.Open(currentHexCell, MousePosition, RadialMenuContentType.Marker);
                                }
                            }
                        }
                        else if (!Game.currentGame.HasBuildingPreview)
                        {
                            // Also reached when no RadialPanel instance exists, which the
                            // null-conditional call covers.
                            RadialPanel.Instance?.Close();
                        }
                    }
                }
            }
            else if (IsGamepad)
            {
                if (CanBePressed(InputActionHelper.RadialMenu))
                {
                    if (UiManager.TryGetPanel(out RadialPanel value))
                    {
                        // A menu open with other content is closed first; one open with All or
                        // Marker content is not closed before Open.
                        if (value.isActive && value.contentType != RadialMenuContentType.All && value.contentType != RadialMenuContentType.Marker)
                        {
                            value.Close();
                        }
                        value.Open(currentHexCell, RadialMenuContentType.Marker);
                    }
                }
            }
        }

        /// <summary>
        /// Gamepad-only overlay menu on release; it checks the RadialMenu double binding, not a
        /// separate overlays entry.
        /// </summary>
        void Input_RadialMenuOverlays(InputAction.CallbackContext context)
        {
            if (debugLogs)
            {
                Debug.LogFormat("INPUT: Input_RadialMenuOverlays - canceled\n{0}", context);
            }

            if (IsGamepad)
            {
                if (CanBePressed(InputActionHelper.RadialMenu))
                {
                    if (UiManager.TryGetPanel(out RadialPanel value))
                    {
                        if (value.isActive && value.contentType != RadialMenuContentType.All && value.contentType != RadialMenuContentType.Overlays)
                        {
                            value.Close();
                        }
                        value.Open(currentHexCell, RadialMenuContentType.Overlays);
                    }
                }
            }
        }

        /// <summary>
        /// Hold variant of Undo, with the same checks.
        /// </summary>
        void Input_UndoHold(InputAction.CallbackContext context)
        {
            if (debugLogs)
            {
                Debug.LogFormat("INPUT: Input_UndoHold - performed\n{0}", context);
            }

            if (Game.currentGame != null && !IsEscapeMenuActive)
            {
                if (Game.currentGame.CanUndo())
                {
                    Game.currentGame.UndoLastPlayerAction();
                }
            }
        }

        /// <summary>
        /// Passes the context to UiManager without checking for a game, so it also works in menus.
        /// </summary>
        void Input_Back(InputAction.CallbackContext context)
        {
            if (debugLogs)
            {
                Debug.LogFormat("INPUT: Input_Back - canceled\n{0}", context);
            }

            UiManager.OnBack(context);
        }

        /// <summary>
        /// Flips the credits panel between active and inactive.
        /// </summary>
        void Input_ToggleCredits(InputAction.CallbackContext context)
        {
            if (debugLogs)
            {
                Debug.LogFormat("INPUT: Input_ToggleCredits - canceled\n{0}", context);
            }

            if (UiManager.TryGetPanel(out CreditsPanel value))
            {
                value.SetContentActive(!value.isActive);
            }
        }

        /// <summary>
        /// Forwards the action's vector to the glossary panel for selection.
        /// </summary>
        void Input_GlossarySelection(InputAction.CallbackContext context)
        {
            if (debugLogs)
            {
                Debug.LogFormat("INPUT: Input_GlossarySelection - performed\n{0}", context);
            }

            if (UiManager.TryGetPanel(out GlossaryPanel value))
            {
                value.Select(context.ReadValue<Vector2>());
            }
        }

        /// <summary>
        /// Keyboard and mouse toggles the rating panel directly; gamepads need the double binding
        /// to allow presses.
        /// </summary>
        void Input_OpenRatingPanel(InputAction.CallbackContext context)
        {
            if (debugLogs)
            {
                Debug.LogFormat("INPUT: Input_OpenRatingPanel - canceled\n{0}", context);
            }

            if (IsKeyboard)
            {
                if (UiManager.TryGetPanel(out MapRatingPanel value))
                {
                    value.TogglePanel();
                }
            }
            else if (IsGamepad)
            {
                if (CanBePressed(InputActionHelper.RatingPanel))
                {
                    if (UiManager.TryGetPanel(out MapRatingPanel value))
                    {
                        value.TogglePanel();
                    }
                }
            }
        }

        /// <summary>
        /// Toggles the log panel whenever UiManager has one, without checking for a game.
        /// </summary>
        void Input_ToggleMultiplayerLog(InputAction.CallbackContext context)
        {
            if (debugLogs)
            {
                Debug.LogFormat("INPUT: Input_ToggleMultiplayerLog - performed\n{0}", context);
            }

            if (UiManager.TryGetPanel(out LogPanel value))
            {
                value.TogglePanel();
            }
        }

        void Input_CancelReconnectHold(InputAction.CallbackContext context)
        {
            if (debugLogs)
            {
                Debug.LogFormat("INPUT: Input_CancelReconnectHold - performed\n{0}", context);
            }

            if (Game.currentGame != null)
            {
                if (!IsEscapeMenuActive)
                {
                    if (UiManager.TryGetPanel(out IngameMultiplayerPanel value))
                    {
                        // Cancels waiting only when the multiplayer panel is active and its
                        // reconnect wait is showing.
                        if (value.isActive && value.IsWaitingForReconnectPanelActive)
                        {
                            value.TryCancelWeitingForReconnect();
                        }
                    }
                }
            }
        }

        // UI Input

        void Input_Click(InputAction.CallbackContext context)
        {
            if (debugLogs)
            {
                Debug.LogFormat("INPUT: Click\n{0}", context);
            }

            // Forwards UI clicks to the game menu only while a game exists.
            if (Game.currentGame != null)
            {
                Game.currentGame.gameMenu.OnClick();
            }
        }

        /// <summary>
        /// Forwards Cancel as an escape press to the game menu unless a rebind is in progress.
        /// </summary>
        void Input_Cancel(InputAction.CallbackContext context)
        {
            if (debugLogs)
            {
                Debug.LogFormat("INPUT: Cancel\n{0}", context);
            }

            if (Game.currentGame != null && !IsRebinding)
            {
                Game.currentGame.gameMenu.OnEsc();
            }
        }

        /// <summary>
        /// Submit only matters while the console is open, where it runs the typed input.
        /// </summary>
        void Input_Submit(InputAction.CallbackContext context)
        {
            if (debugLogs)
            {
                Debug.LogFormat("INPUT: Submit\n{0}", context);
            }

            if (Game.currentGame != null)
            {
                if (IsConsoleActive)
                {
                    Game.currentGame.gameMenu.ProcessConsoleInput();
                }
            }
        }

        /// <summary>
        /// Compares with exact unit vectors, so diagonal or partial stick values match no branch;
        /// up and down step through console history, while left and right only log.
        /// </summary>
        void Input_Navigate(InputAction.CallbackContext context)
        {
            Vector2 input = context.ReadValue<Vector2>();

            if (input == Vector2.up)
            {
                if (debugLogs)
                {
                    Debug.LogFormat("INPUT: Navigate - up\n{0}", context);
                }

                if (Game.currentGame != null)
                {
                    if (IsConsoleActive)
                    {
                        Game.currentGame.gameMenu.NavigateTroughConsoleHistory(ConsoleHistoryNavigation.prev);
                    }
                }
            }
            else if (input == Vector2.down)
            {
                if (debugLogs)
                {
                    Debug.LogFormat("INPUT: Navigate - down\n{0}", context);
                }

                if (Game.currentGame != null)
                {
                    if (IsConsoleActive)
                    {
                        Game.currentGame.gameMenu.NavigateTroughConsoleHistory(ConsoleHistoryNavigation.next);
                    }
                }
            }
            else if (input == Vector2.left)
            {
                if (debugLogs)
                {
                    Debug.LogFormat("INPUT: Navigate - left\n{0}", context);
                }
            }
            else if (input == Vector2.right)
            {
                if (debugLogs)
                {
                    Debug.LogFormat("INPUT: Navigate - right\n{0}", context);
                }
            }
        }

        /// <summary>
        /// Shares its input with Input_HideNotificationFilters; both run on the same performed
        /// event.
        /// </summary>
        void Input_HideNotification(InputAction.CallbackContext context)
        {
            if (debugLogs)
            {
                Debug.LogFormat("INPUT: Hide Notification\n{0}", context);
            }

            if (Game.currentGame != null)
            {
                if (!Settings.CurrentSettings.keyboardActionsDisabled)
                {
                    Game.currentGame.gameMenu.OnHideNotification();
                }
            }
        }

        void Input_HideNotificationFilters(InputAction.CallbackContext context)
        {
            if (debugLogs)
            {
                Debug.LogFormat("INPUT: Hide Notification Filters\n{0}", context);
            }

            if (Game.currentGame != null)
            {
                if (!Settings.CurrentSettings.keyboardActionsDisabled)
                {
                    Game.currentGame.gameMenu.OnHideNotificationFilters();
                }
            }
        }

        /// <summary>
        /// Toggles all UI elements only while console, save/load panel and escape menu are all
        /// closed.
        /// </summary>
        void Input_HideUI(InputAction.CallbackContext context)
        {
            if (debugLogs)
            {
                Debug.LogFormat("INPUT: Hide UI\n{0}", context);
            }

            if (Game.currentGame != null)
            {
                if (!Settings.CurrentSettings.keyboardActionsDisabled)
                {
                    if (!IsConsoleActive)
                    {
                        if (!IsSaveLoadPanelActive)
                        {
                            if (!IsEscapeMenuActive)
                            {
                                Game.currentGame.gameMenu.ToggleShowAllUIElements();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same gating as Input_HideUI, checked against the static map camera instead of a game.
        /// </summary>
        void Input_ResetCamera(InputAction.CallbackContext context)
        {
            if (debugLogs)
            {
                Debug.LogFormat("INPUT: Reset Camera \n{0}", context);
            }

            if (HexMapCamera._hexMapCamera != null)
            {
                if (!Settings.CurrentSettings.keyboardActionsDisabled)
                {
                    if (!IsConsoleActive)
                    {
                        if (!IsSaveLoadPanelActive)
                        {
                            if (!IsEscapeMenuActive)
                            {
                                HexMapCamera._hexMapCamera.ResetCamera();
                            }
                        }
                    }
                }
            }
        }
    }

}
