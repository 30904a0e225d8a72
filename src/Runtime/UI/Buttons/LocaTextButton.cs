/*
 * Forwards clicks on the required Button to the public onClick delegate, which it hooks up in
 * Start, and passes localization ids through to the serialized TMPLocalization component.
 */
using System;
using TerraScape.Loca;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.UI
{
    [RequireComponent(typeof(Button))]
    public class LocaTextButton : MonoBehaviour
    {
        [SerializeField]
        private TMPLocalization loca;

        public Action onClick;

        private void Start()
        {
            GetComponent<Button>().onClick.AddListener(OnClick);
        }

        private void Destroy()
        {
            GetComponent<Button>().onClick.RemoveListener(OnClick);
        }

        public void SetLoca(string locaId)
        {
            loca.SetLoca(locaId);
        }

        private void OnClick()
        {
            // The null-conditional call keeps a click harmless when no handler has been assigned.
            onClick?.Invoke();
        }
    }
}
