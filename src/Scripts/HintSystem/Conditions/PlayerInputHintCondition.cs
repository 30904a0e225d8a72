/*
 * Fires the hint when the referenced input action is performed, listening to the Input System
 * callback instead of polling. It stores the game event itself and does not call base.Initialize.
 */
using TerraScape.GameEvents;
using UnityEngine;
using UnityEngine.InputSystem;

namespace TerraScape.HintSystem
{
    public class PlayerInputHintCondition : HintCondition
    {
        [SerializeField] private InputActionReference inputAction;

        public override void Initialize(GameEvent gameEvent)
        {
            this.gameEvent = gameEvent;
            inputAction.action.performed += OnInput;
        }

        private void OnInput(InputAction.CallbackContext context)
        {
            if (IsTriggered) { return; }

            // Input arriving while CanComplete is false is ignored and the subscription stays, so
            // a later press can still fire it.
            if (CanComplete())
            {
                inputAction.action.performed -= OnInput;
                OnTrigger();
            }
        }

        private void OnDestroy()
        {
            // Releases the callback when the condition is destroyed before it ever fired.
            inputAction.action.performed -= OnInput;
        }
    }
}
