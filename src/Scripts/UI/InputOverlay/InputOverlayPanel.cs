/*
 * Shows on-screen hints for the input actions that belong to the current selection mode. The panel
 * subscribes to the selection-mode event in Awake and unsubscribes in OnDestroy. On each change it
 * finds the serialized group for that mode and fills a pool of element instances, creating new
 * ones from the prefab only when the group has more actions than the pool holds. The container is
 * hidden when the mode is None or no group matches, and an optional localized label shows the mode
 * name.
 */
using System.Collections.Generic;
using MyBox;
using TerraScape.Audio;
using TerraScape.Gameplay;
using TerraScape.Loca;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.UI;
using UnityEngine.UI;
using Helper = TerraScape.Utilities.Helper;

namespace TerraScape.UI
{
    public class InputOverlayPanel : MonoBehaviour
    {
        [SerializeField]
        private GameObject elementPrefab = null;
        [SerializeField]
        private Transform container = null;
        [SerializeField]
        private InputActionGroup[] actionGroups = null;
        [SerializeField]
        private bool showMode = true;
        [SerializeField]
        private TMPLocalization modeLoca = null;

        /// <summary>
        /// Pool of created elements, kept across mode changes and hidden rather than destroyed when
        /// a group needs fewer.
        /// </summary>
        private List<InputOverlayElement> inputOverlayElements = new List<InputOverlayElement>();

        private void Awake()
        {
            SelectionManager.OnSelectionModeChanged += OnSelectionModeChanged;
        }

        private void OnDestroy()
        {
            SelectionManager.OnSelectionModeChanged -= OnSelectionModeChanged;
        }

        private void DestroyElements()
        {
            // Destroys every pooled element's GameObject and empties the list, so the next fill
            // instantiates fresh elements.
            for (int i = 0; i < inputOverlayElements.Count; i++)
            {
                Destroy(inputOverlayElements[i].gameObject);
            }

            inputOverlayElements.Clear();
        }

        private void CreateElements(InputActionReference[] inputActionReferences)
        {
            // Runs to the larger of action count and pool size. With 5 pooled and 3 actions,
            // elements 0–2 are updated and 3–4 deactivated; with 2 pooled and 4 actions, 0–1 are
            // reused and 2–3 are created.
            for (int i = inputActionReferences.Length > inputOverlayElements.Count ? inputActionReferences.Length : inputOverlayElements.Count,
                limit = i, x = 0; x < limit; x++)
            {
                if (x < inputActionReferences.Length)
                {
                    // True while x is still inside the existing pool.
                    if (inputOverlayElements.Count - 1 >= x)
                    {
                        inputOverlayElements[x].gameObject.SetActive(true);
                        inputOverlayElements[x].UpdateElement(inputActionReferences[x]);
                        continue;
                    }

                    inputOverlayElements.Add(CreateElement(inputActionReferences[x]));
                    continue;
                }

                inputOverlayElements[x].gameObject.SetActive(false);
            }
        }

        private InputOverlayElement CreateElement(InputActionReference inputActionReference)
        {
            // Instantiated under the container, then initialized and activated before its first
            // update.
            GameObject go = Instantiate(elementPrefab, container);
            InputOverlayElement element = go.GetComponent<InputOverlayElement>();
            element.Initialize(inputActionReference, false);
            go.SetActive(true);
            element.UpdateElement(inputActionReference);
            return element;
        }

        private void OnSelectionModeChanged(SelectionMode mode)
        {
            if (mode == SelectionMode.None)
            {
                container.gameObject.SetActive(false);
                return;
            }

            // Runs before the group lookup, so the label changes even when no group matches and
            // the container is hidden.
            UpdateMode(mode);

            if (GetInputActionGroup(mode) == null)
            {
                container.gameObject.SetActive(false);
                return;
            }

            CreateElements(GetInputActionGroup(mode).InputActionReferences);
            container.gameObject.SetActive(true);
        }

        private InputActionGroup GetInputActionGroup(SelectionMode mode)
        {
            // Linear scan, so the first group with a matching mode wins and later duplicates are
            // ignored; returns null when none match.
            for (int i = 0; i < actionGroups.Length; i++)
            {
                if (actionGroups[i].IsSelectionMode(mode))
                {
                    return actionGroups[i];
                }
            }

            return null;
        }

        private void UpdateMode(SelectionMode mode)
        {
            // Hides the label only; nothing here reactivates it, and it still receives the
            // localization id below.
            if (!showMode && modeLoca != null)
            {
                modeLoca.gameObject.SetActive(false);
            }

            if (modeLoca != null)
            {
                modeLoca.SetLoca(Helper.ToLocaId(mode));
            }
        }

        [System.Serializable]
        private class InputActionGroup
        {
            [SerializeField]
            private SelectionMode selectionMode = SelectionMode.None;

            [SerializeField]
            private InputActionReference[] actions = null;

            public InputActionReference[] InputActionReferences { get => actions; }

            /// <summary>
            /// Exact equality check, so each group answers for a single mode.
            /// </summary>
            public bool IsSelectionMode(SelectionMode mode)
            {
                if (selectionMode == mode)
                {
                    return true;
                }

                return false;
            }
        }
    }
}
