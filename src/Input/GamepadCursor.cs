/*
 * Drives an on-screen cursor from a gamepad by feeding a virtual mouse device, so pointer-based UI
 * keeps working when the player switches away from keyboard and mouse. One instance survives scene
 * loads; a duplicate destroys itself and its canvas. Setup runs in two stages: Awake creates and
 * pairs the virtual mouse and hooks the input update, then LateInitialize, fired once by the game
 * manager, reads the starting control scheme and sets the cursor icons. Each input update moves
 * the virtual mouse from the movement action, clamps it inside the screen, and places the cursor
 * image on the canvas. Control-scheme changes hand the pointer position between the hardware and
 * virtual mouse.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.InputSystem.Users;

namespace TerraScape.Gameplay
{
    using Configs;
    using UnityEngine.UI;

    public class GamepadCursor : MonoBehaviour
    {
        #region Member

        [Header("Base")]
        [SerializeField]
        private bool isActive;
        [SerializeField]
        private UnityEngine.InputSystem.PlayerInput playerInput;
        [SerializeField]
        private InputActionReference mouseMovement;
        [Header("Cursor")]
        [SerializeField]
        private Canvas canvas;
        [SerializeField]
        private RectTransform canvasRectTransform;
        [SerializeField]
        private RectTransform cursorTransform;
        [SerializeField]
        private Image cursorImage;
        [SerializeField]
        private float cursorSpeed = 1000f;
        /// <summary>
        /// Minimum distance in pixels the virtual mouse keeps from every screen edge, enforced by
        /// the clamp in UpdateMotion.
        /// </summary>
        [SerializeField]
        private float padding = 35f;

        private Mouse virtualMouse;
        private Mouse defaultMouse;

        private Camera mainCamera;

        /// <summary>
        /// Stays empty until LateInitialize, so UpdateMotion does nothing before then and never
        /// touches CursorGameObject while it is still null.
        /// </summary>
        private string currentControlScheme = string.Empty;
        private bool initialized;
        /// <summary>
        /// Set by ShowCursor and ANDed into every SetCursorState call, so a hidden request wins
        /// over the building-preview logic.
        /// </summary>
        private bool cursorShown = true;

        #endregion
        #region Property

        /// <summary>
        /// Padding times 1.5, for example 35 gives 52.5, so a cursor clamped at the padding
        /// distance still lies inside a band of this width.
        /// </summary>
        public float EdgeScrollPadding
        {
            get { return padding + (padding / 2); }
        }
        public GameObject CursorGameObject { get; private set; }

        #endregion
        #region Singleton
        private static GamepadCursor instance;
        public static GamepadCursor Instance
        {
            get { return instance; }
        }

        private void Awake()
        {
            if (instance != null)
            {
                Debug.Log(name + " instance already exists destroy");
                // The duplicate also removes its own canvas, which would otherwise leave a second
                // cursor image on screen.
                Destroy(canvas.gameObject);
                Destroy(gameObject);
                return;
            }

            OnInit();
        }
        #endregion 

        /// <summary>
        /// Under any other scheme the flag is only stored and takes effect through SetCursorState
        /// once the gamepad scheme is active.
        /// </summary>
        public static void ShowCursor(bool state)
        {
            if (instance != null)
            {
                instance.cursorShown = state;
                if (instance.currentControlScheme == PlayerInput.GamepadScheme)
                    instance.cursorTransform.gameObject.SetActive(state);
            }
        }

        void OnInit()
        {
            if (isActive == false)
            {
                cursorTransform.gameObject.SetActive(false);
                return;
            }

            Initialze();

            // Pairing the virtual mouse with the player's user lets that user's actions read it
            // like a real device.
            InputUser.PerformPairingWithDevice(virtualMouse, playerInput.user);

            if (cursorTransform != null)
            {
                Vector2 position = cursorTransform.anchoredPosition;
                // Seeds the device position from where the cursor image sits so the first motion
                // delta starts from the visible cursor.
                InputState.Change(virtualMouse.position, position);
            }
   
            // Runs after every input system update rather than in Update, so the written mouse
            // state is in place for that frame's processing.
            InputSystem.onAfterUpdate += UpdateMotion;
            PlayerInput.onControlsChanged += OnControlsChanged;

            cursorTransform.gameObject.SetActive(false);

            GameManager.onInitializationComplete += LateInitialize;
        }

        void Initialze()
        {
            // The instance is assigned here, after the duplicate check in Awake, and is never set
            // when isActive is false.
            instance = this;

            if(mainCamera == null)
            {
                mainCamera = Camera.main;
            }

            if (defaultMouse == null)
            {
                defaultMouse = Mouse.current; 
            }

            if (virtualMouse == null)
            {
                // Created once and reused; if it was removed earlier it is added back instead of
                // creating another device.
                virtualMouse = (Mouse)InputSystem.AddDevice("VirtualMouse");
            }
            else if (!virtualMouse.added)
            {
                InputSystem.AddDevice(virtualMouse);
            }

            DontDestroyOnLoad(gameObject);
        }

        private void OnDestroy()
        {
            // Only the registered instance cleans up, so a destroyed duplicate cannot remove the
            // shared virtual mouse or the event handlers.
            if (instance != this) { return; }

            if (virtualMouse != null && virtualMouse.added)
            {
                InputSystem.RemoveDevice (virtualMouse);
            }

            InputSystem.onAfterUpdate -= UpdateMotion;
            PlayerInput.onControlsChanged -= OnControlsChanged;
        }

        private void UpdateMotion()
        {
            if(virtualMouse == null || currentControlScheme != PlayerInput.GamepadScheme) { return; }

            if(mainCamera == null)
            {
                mainCamera = Camera.main;
            }

            Vector2 deltaValue = mouseMovement.action.ReadValue<Vector2>();
            // Uses unscaled time so the cursor still moves while the time scale is zero. Example:
            // full stick right at speed 1000 and 0.016 s gives 16 pixels.
            deltaValue *= cursorSpeed * Time.unscaledDeltaTime;

            Vector2 currentPosition = virtualMouse.position.ReadValue();
            Vector2 newPosition = currentPosition + deltaValue;

            // With padding 35 on a 1920-wide screen, x stays within 35 to 1885.
            newPosition.x = Mathf.Clamp(newPosition.x, padding, Screen.width - padding);
            newPosition.y = Mathf.Clamp(newPosition.y, padding, Screen.height - padding);

            InputState.Change(virtualMouse.position, newPosition);
            // Writing delta as well as position lets consumers that read mouse delta see the
            // gamepad motion.
            InputState.Change(virtualMouse.delta, deltaValue);
            AnchorCursor(newPosition);

            OnPreview();
        }

        private void OnPreview()
        {
            // The cursor image is hidden while a building preview object is active and shown
            // otherwise.
            if(Game.currentGame != null && Game.currentGame.HasBuildingPreview)
            {
                if (Game.currentGame.BuildingPreview.gameObject.activeSelf)
                {
                    SetCursorState(false);
                    return;
                }

                SetCursorState(true);
                return;
            }

            SetCursorState(true);
        }

        private void SetCursorState(bool state)
        {
            state &= cursorShown;
            // Only toggles on change to avoid calling SetActive every input update.
            if (CursorGameObject.activeSelf != state)
            {
                CursorGameObject.SetActive(state);
            }
        }

        void AnchorCursor(Vector2 position)
        {
            if(mainCamera == null)
            {
                mainCamera = Camera.main;
            }

            // A screen-space overlay canvas needs a null camera for this conversion; other render
            // modes use the main camera.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRectTransform, position, canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : mainCamera, out Vector2 anchoredPosition);
            cursorTransform.anchoredPosition = anchoredPosition;
        }

        void OnControlsChanged(string deviceName)
        {
            if (initialized == false) { return; }

            // Acts only on a real scheme change. Moving to keyboard and mouse warps the hardware
            // cursor to the virtual position so the pointer continues from the same place.
            if (deviceName == PlayerInput.KeyboardMouseScheme && currentControlScheme != deviceName)
            {
                cursorTransform.gameObject.SetActive(false);
                defaultMouse.WarpCursorPosition(virtualMouse.position.ReadValue());
                PlayerInput.CurrentMouse = null;
                UnityEngine.Cursor.visible = true;
            }
            else if(deviceName == PlayerInput.GamepadScheme && currentControlScheme != deviceName)
            {
                cursorTransform.gameObject.SetActive(true);
                // Moving to gamepad does the reverse, starting the virtual mouse and the cursor
                // image at the hardware mouse position.
                InputState.Change(virtualMouse.position, defaultMouse.position.ReadValue());
                AnchorCursor(defaultMouse.position.ReadValue());
                PlayerInput.CurrentMouse = virtualMouse;
                UnityEngine.Cursor.visible = false;
            }

            currentControlScheme = deviceName;
        }

        private void LateInitialize(GameManager gameManager)
        {
            InitializeKeyboardMouse();
            InitializeGamepad();

            CursorGameObject = cursorTransform.gameObject;
            currentControlScheme = playerInput.currentControlScheme;
            // Unsubscribes itself so this setup runs only once; initialized is set last so
            // OnControlsChanged ignores changes until everything is ready.
            GameManager.onInitializationComplete -= LateInitialize;
            initialized = true;
        }

        private void InitializeKeyboardMouse()
        {
            if (playerInput.currentControlScheme == PlayerInput.KeyboardMouseScheme)
            {
                cursorTransform.gameObject.SetActive(false);
                PlayerInput.CurrentMouse = null;
                UnityEngine.Cursor.visible = true;
            }

            Configurations._configs.gameCursorIcons.SetHardwareCursor(GameCursorIcons.CursorType.hand);
        }

        private void InitializeGamepad()
        {
            if (playerInput.currentControlScheme == PlayerInput.GamepadScheme)
            {
                cursorTransform.gameObject.SetActive(true);
                if (defaultMouse != null)
                {
                    InputState.Change(virtualMouse.position, defaultMouse.position.ReadValue());
                    AnchorCursor(defaultMouse.position.ReadValue());
                }
                PlayerInput.CurrentMouse = virtualMouse;
                UnityEngine.Cursor.visible = false;
            }

            if (Configurations._configs != null)
            {
                // Assigns the hand icon to the cursor image; skipped when no configuration has
                // been loaded.
                Configurations._configs.gameCursorIcons.SetVirtualCursor(GameCursorIcons.CursorType.hand, cursorImage);
            }
        }
    }
}
