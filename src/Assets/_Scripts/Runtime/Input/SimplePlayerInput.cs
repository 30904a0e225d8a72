using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;

namespace TerraScape.Gameplay
{
    public class SimplePlayerInput : MonoBehaviour
    {
        [SerializeField] private bool preventRebindDuplicates = false;

        private UnityEngine.InputSystem.PlayerInput playerInput;
        private bool initialized = false;

        private InputActionReference mousePositionReference;
        private InputActionReference mouseScrollWheel;
        private InputActionReference cameraMoveStick;

        //Mouse down variables, (Mouse click)
        private bool mouseDownPressed = false;
        private bool isMouseDown = false;
        public bool IsMouseDown { get { return isMouseDown; } }

        public Vector2 mousePosition, mouseDownPosition, mouseScrollWheelValue;

        private void Awake()
        {
            GameManager.onInitializationComplete += OnInit;
        }

        void OnInit(GameManager gameManager)
        {
            playerInput = FindObjectOfType<UnityEngine.InputSystem.PlayerInput>();
            playerInput.uiInputModule = FindObjectOfType<InputSystemUIInputModule>();
            playerInput.onControlsChanged += OnControlsChanged;
            PlayerInput.CurrentControlScheme = playerInput.currentControlScheme;
            PlayerInput.PreventRebindDuplicates = this.preventRebindDuplicates;

            // Load saved overrides
            if (!PlayerInput.InitialzedBindingOverrides)
            {
                string rebinds = Settings.CurrentSettings.ReadCurrentRebinds();
                if (!string.IsNullOrEmpty(rebinds))
                {
                    playerInput.actions.LoadBindingOverridesFromJson(rebinds);
                }

                PlayerInput.InitialzedBindingOverrides = true;
            }

            InitializeInputActions();
            initialized = true;
        }

        private void OnDestroy()
        {
            GameManager.onInitializationComplete -= OnInit;
            RemoveInputActions();
        }

        void OnControlsChanged(UnityEngine.InputSystem.PlayerInput playerInput)
        {
            Debug.Log("INPUT DEVICE CHANGED: " + playerInput.currentControlScheme);
            PlayerInput.CurrentControlScheme = playerInput.currentControlScheme;
            PlayerInput.onControlsChanged?.Invoke(PlayerInput.CurrentControlScheme);
        }

        private InputAction GetInputAction(string name)
        {
            return playerInput.actions.FindAction(name);
        }

        private InputActionMap GetInputActionMap(string name)
        {
            return playerInput.actions.FindActionMap(name);
        }

        void InitializeInputActions()
        {
            mousePositionReference = InputActionReferencehelper.GetmMousePositionReferenceAction();
            mouseScrollWheel = InputActionReferencehelper.GetMouseScrollWheelAction();
            cameraMoveStick = InputActionReferencehelper.GetCameraMoveAction();

            // General
            InputActionMap generalMap = GetInputActionMap(PlayerInput.InputActionMapHelper.General.ToString());
            generalMap.Enable();

            // MouseButtonDown
            GetInputAction(PlayerInput.InputActionHelper.LeftMouseButton.ToString()).performed += Input_MouseButtonDown;
            GetInputAction(PlayerInput.InputActionHelper.LeftMouseButton.ToString()).canceled += Input_MouseButtonUp;
            GetInputAction(PlayerInput.InputActionHelper.RightMouseButton.ToString()).performed += Input_MouseButtonDown;
            GetInputAction(PlayerInput.InputActionHelper.RightMouseButton.ToString()).canceled += Input_MouseButtonUp;
        }

        private void RemoveInputActions()
        {
            if (playerInput == null)
                return;

            GetInputAction(PlayerInput.InputActionHelper.LeftMouseButton.ToString()).performed -= Input_MouseButtonDown;
            GetInputAction(PlayerInput.InputActionHelper.LeftMouseButton.ToString()).canceled -= Input_MouseButtonUp;
            GetInputAction(PlayerInput.InputActionHelper.RightMouseButton.ToString()).performed -= Input_MouseButtonDown;
            GetInputAction(PlayerInput.InputActionHelper.RightMouseButton.ToString()).canceled -= Input_MouseButtonUp;
        }

        void Input_MouseButtonDown(InputAction.CallbackContext context)
        {
            mouseDownPressed = true;
            // Otherwise the simulated mouse position that is clamped to the screen resolution will be cached
            mouseDownPosition = mousePositionReference.action.ReadValue<Vector2>();
            if (PlayerInput.CurrentControlScheme == PlayerInput.GamepadScheme)
            {
                mouseDownPosition = PlayerInput.CurrentMouse.position.ReadValue();
            }
        }

        void Input_MouseButtonUp(InputAction.CallbackContext context)
        {
            mouseDownPressed = isMouseDown = false;
        }

        private void Update()
        {
            if (!initialized)
                return;

            // Application Focus
            if (Application.isFocused)
            {
                /* Keyboard & Mouse path cases:
                 * (1) The user clicked to unlock the Event System navigation; therefore the mouse was already idle
                 *     The user then pressed directional keys, and now are hovering vai keyboard the ui layout
                 *     The mouse comes back, but we need to ignore this 1st move so the user doesn't get the control back.
                 */
                /* Xbox Gamepad path cases:
                 * (1) The user haven't moved the mouse. No problem there. Both active when hoverng the ui layout; we need to ignore it.
                 */
                /* (2) The user used the mouse hover. This invoked a select in the gamepad ui layout, the most common case in UI is the 1st selectable
                 *     being automatically hovered. We need to ignore the mouse buttons for cases like these.
                 */
                if (PlayerInput.IsGamepad && EventSystem.current.IsPointerOverGameObject())
                {
                    return;
                }

                //Get mouse position
                mousePosition = mousePositionReference.action.ReadValue<Vector2>();
                if (PlayerInput.CurrentControlScheme == PlayerInput.KeyboardMouseScheme)
                {
                    mouseScrollWheelValue = mouseScrollWheel.action.ReadValue<Vector2>();
                }
                else
                {
                    mouseScrollWheelValue = Vector3.zero;
                    if(PlayerInput.CurrentControlScheme == PlayerInput.GamepadScheme && PlayerInput.CurrentMouse != null)
                    {
                        mousePosition = PlayerInput.CurrentMouse.position.ReadValue();
                    }
                }

                //Check if mouse has been held down
                if (mouseDownPressed)
                {
                    if (Vector3.Distance(mouseDownPosition, mousePosition) > 0.1f)
                        isMouseDown = true;
                }
            }
        }
    }
}
