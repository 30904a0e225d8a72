using UnityEngine;

namespace TerraScape.UI
{
    public class GameObjectDependentContent : InputDependentContent
    {
        [SerializeField, Tooltip("yes this inverts stuff - if you check both variables, it should be the same like when nothing is checken *facepalm*")]
        private bool invert;

        protected override void Awake()
        {
            base.Awake();
        }

        protected override void Start()
        {
            base.Start();
        }

        private void OnEnable()
        {
            ShowAndEnableContent();
        }

        private void OnDisable()
        {
            ShowAndEnableContent(false);
        }

        protected override void ShowAndEnableContent(bool show = true)
        {
            base.ShowAndEnableContent(this.invert ? !show : show);
        }
    }
}
