/*
 * Ties content visibility to this component's enabled state, optionally inverted, on top of
 * InputDependentContent. An OnEnable before Start does nothing, so the first show comes from
 * Start; later enables show the content and disables hide it.
 */
using UnityEngine;

namespace TerraScape.UI
{
    public class GameObjectDependentContent : InputDependentContent
    {
        [SerializeField, Tooltip("yes this inverts stuff - if you check both variables, it should be the same like when nothing is checken *facepalm*")]
        private bool invert;

        private bool started;

        protected override void Awake()
        {
            base.Awake();
        }

        protected override void Start()
        {
            base.Start();
            this.started = true;
            ShowAndEnableContent();
        }

        private void OnEnable()
        {
            if (!this.started)
                return;
            ShowAndEnableContent();
        }

        private void OnDisable()
        {
            ShowAndEnableContent(false);
        }

        /// <summary>
        /// Every request passes through the flag, e.g. invert true turns show true into false.
        /// </summary>
        protected override void ShowAndEnableContent(bool show = true)
        {
            base.ShowAndEnableContent(this.invert ? !show : show);
        }
    }
}
