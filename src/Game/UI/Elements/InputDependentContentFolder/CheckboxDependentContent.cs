/*
 * Lets a Toggle drive the InputDependentContent base: the toggle's current state is applied once
 * in Start and again on every value change, and the listener is removed on destroy.
 */
using TerraScape.UI;
using UnityEngine.UI;

namespace TerraScape.UI
{
    [UnityEngine.RequireComponent(typeof(UnityEngine.UI.Toggle))]
    public class CheckboxDependentContent : InputDependentContent
    {
        private Toggle checkbox;

        protected override void Awake()
        {
            base.Awake();
            this.checkbox = this.GetComponent<Toggle>();
        }

        protected override void Start()
        {
            // Base Start runs first so the original tint colors are captured before they are read
            // back.
            base.Start();
            this.checkbox.onValueChanged.AddListener(ShowAndEnableContent);

            ShowAndEnableContent(this.checkbox.isOn);
        }

        private void OnDestroy()
        {
            this.checkbox.onValueChanged.RemoveListener(ShowAndEnableContent);
        }

        protected override void ShowAndEnableContent(bool show = true)
        {
            base.ShowAndEnableContent(show);
        }
    }
}
