/*
 * Moves UI focus to a configured selectable one frame after a request, skipping keyboard input,
 * inactive objects and an unset target.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.UI
{
    public class SetSelection : MonoBehaviour
    {
        [SerializeField] private UnityEngine.UI.Selectable selectable;

        public void SetCurrentSelection()
        {
            if(!gameObject.activeInHierarchy || selectable == null || TerraScape.Gameplay.PlayerInput.IsKeyboard)
            {
                return;
            }

            StartCoroutine(DelayedSelection());
        }

        private IEnumerator DelayedSelection()
        {
            // Defers the assignment to the next frame instead of changing selection immediately.
            yield return null;
            SelectionManager.Selection = selectable.gameObject;
        }
    }
}
