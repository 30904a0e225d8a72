// Stand-in for the Input System's InputSystemUIInputModule (Unity Input System): the UI module's action references, and the
// events it sends to the selected control: a move of the UI's Navigate action (the arrow keys, the d-pad) moves the selection
// (a slider steps its value), a press of its Submit action (Enter, the south button) submits it (a button is pressed). An action
// reference set to null while the module runs stops that event, as the game does while its radial menu or glossary is open.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.InputSystem.UI
{
    public class InputSystemUIInputModule : BaseInputModule
    {
        private InputActionReference m_Move;
        private InputActionReference m_Submit;
        private InputAction navigate;
        private InputAction submitAction;

        public InputActionReference move
        {
            get { return m_Move; }
            set { m_Move = value; Listen(ref navigate, value?.action, OnNavigate); }
        }

        public InputActionReference submit
        {
            get { return m_Submit; }
            set { m_Submit = value; Listen(ref submitAction, value?.action, OnSubmit); }
        }

        public override void Process()
        {
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // the scene's module points at the UI map's actions
            Listen(ref navigate, move != null ? move.action : InputSystem.actions?.FindAction("UI/Navigate"), OnNavigate);
            Listen(ref submitAction, submit != null ? submit.action : InputSystem.actions?.FindAction("UI/Submit"), OnSubmit);
        }

        protected override void OnDisable()
        {
            navigate?.Disable();
            submitAction?.Disable();
            Listen(ref navigate, null, OnNavigate);
            Listen(ref submitAction, null, OnSubmit);
            base.OnDisable();
        }

        protected override void OnDestroy()
        {
            OnDisable();
            base.OnDestroy();
        }

        /// <summary>Moves the handler from the action it listens to onto the given one, which it enables while the module runs.</summary>
        private void Listen(ref InputAction current, InputAction action, Action<InputAction.CallbackContext> handler)
        {
            if (current != null)
            {
                current.performed -= handler;
            }
            current = isActiveAndEnabled ? action : null;
            if (current != null)
            {
                current.performed += handler;
                current.Enable();
            }
        }

        private GameObject Selected()
        {
            EventSystem system = eventSystem;
            return system != null && system.sendNavigationEvents ? system.currentSelectedGameObject : null;
        }

        private void OnNavigate(InputAction.CallbackContext context)
        {
            GameObject selected = Selected();
            Vector2 vector = context.ReadValue<Vector2>();
            if (selected == null || vector == Vector2.zero)
            {
                return;
            }
            AxisEventData data = new AxisEventData(eventSystem) { moveVector = vector };
            data.moveDir = Mathf.Abs(vector.x) >= Mathf.Abs(vector.y)
                ? (vector.x > 0 ? MoveDirection.Right : MoveDirection.Left)
                : (vector.y > 0 ? MoveDirection.Up : MoveDirection.Down);
            ExecuteEvents.Execute(selected, data, ExecuteEvents.moveHandler);
        }

        private void OnSubmit(InputAction.CallbackContext context)
        {
            GameObject selected = Selected();
            if (selected != null)
            {
                ExecuteEvents.Execute(selected, new BaseEventData(eventSystem), ExecuteEvents.submitHandler);
            }
        }
    }
}
