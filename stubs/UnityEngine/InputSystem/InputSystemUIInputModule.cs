// Stand-in for the Input System's InputSystemUIInputModule (Unity Input System): the UI module's action references, and the
// navigation it sends: a move of the UI's Navigate action (the arrow keys) moves the selected control (a slider steps its value).
using UnityEngine.EventSystems;

namespace UnityEngine.InputSystem.UI
{
    public class InputSystemUIInputModule : BaseInputModule
    {
        private InputAction navigate;

        public InputActionReference move { get; set; }

        public InputActionReference submit { get; set; }

        public override void Process()
        {
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            navigate = move != null && move.action != null ? move.action : InputSystem.actions?.FindAction("UI/Navigate");
            if (navigate != null)
            {
                navigate.performed += OnNavigate;
                navigate.Enable();
            }
        }

        protected override void OnDisable()
        {
            if (navigate != null)
            {
                navigate.performed -= OnNavigate;
                navigate.Disable();
                navigate = null;
            }
            base.OnDisable();
        }

        protected override void OnDestroy()
        {
            OnDisable();
            base.OnDestroy();
        }

        private void OnNavigate(InputAction.CallbackContext context)
        {
            EventSystem system = eventSystem;
            GameObject selected = system != null && system.sendNavigationEvents ? system.currentSelectedGameObject : null;
            Vector2 vector = context.ReadValue<Vector2>();
            if (selected == null || vector == Vector2.zero)
            {
                return;
            }
            AxisEventData data = new AxisEventData(system) { moveVector = vector };
            data.moveDir = Mathf.Abs(vector.x) >= Mathf.Abs(vector.y)
                ? (vector.x > 0 ? MoveDirection.Right : MoveDirection.Left)
                : (vector.y > 0 ? MoveDirection.Up : MoveDirection.Down);
            ExecuteEvents.Execute(selected, data, ExecuteEvents.moveHandler);
        }
    }
}
