/*
 * Makes a Button on the same GameObject the selected UI object in Awake, Start or both, as set in
 * the inspector.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.UI
{
    [RequireComponent(typeof(UnityEngine.UI.Selectable))]
    public class Selectable : MonoBehaviour
    {
        [SerializeField] private bool autoSelectOnAwake;
        [SerializeField] private bool autoSelectOnStart;
        private                  UnityEngine.UI.Selectable selectable;
        private                  Button     button;

        private void Awake()
        {
            if (this.selectable == null)
            {
                this.selectable = GetComponent<UnityEngine.UI.Selectable>();
                this.button     = GetComponent<Button>();
            }

            // Nothing is selected when the GameObject has no Button, even if another Selectable is
            // present.
            if (this.autoSelectOnAwake && this.button != null)
            {
                this.button.Select();
            }
        }

        private void Start()
        {
            if (this.autoSelectOnStart && this.button != null)
            {
                this.button.Select();
            }
        }
    }
}
