// Stand-in for the Input System's InputState (Unity Input System): writes a control's state as a device event would.
namespace UnityEngine.InputSystem.LowLevel
{
    public static class InputState
    {
        /// <summary>A state written without an input event: the device does not become current nor switch a player's control scheme.</summary>
        public static void Change<TValue>(InputControl<TValue> control, TValue value) where TValue : struct
        {
            InputSystem.ChangeControl(control, value, false);
        }
    }
}
