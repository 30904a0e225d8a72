// Stand-in for the Input System's control types (Unity Input System): axis, button, key and 2D vector controls.
namespace UnityEngine.InputSystem.Controls
{
    public class AxisControl : InputControl<float>
    {
    }

    public class ButtonControl : AxisControl
    {
        public float pressPoint = 0.5f;

        public bool isPressed
        {
            get { return ReadValue() >= pressPoint; }
        }
    }

    public class KeyControl : ButtonControl
    {
    }

    public class Vector2Control : InputControl<Vector2>
    {
    }
}
