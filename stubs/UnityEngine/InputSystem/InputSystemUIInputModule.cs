// Stand-in for the Input System's InputSystemUIInputModule (Unity Input System): the UI module's action references.
using UnityEngine.EventSystems;

namespace UnityEngine.InputSystem.UI
{
    public class InputSystemUIInputModule : BaseInputModule
    {
        public InputActionReference move { get; set; }

        public InputActionReference submit { get; set; }

        public override void Process()
        {
        }
    }
}
