/*
 * Shows or hides one content object depending on whether every listed condition reports IsValid,
 * and shows it when no conditions are set. Awake hides the content and then evaluates it once.
 * Each PlayerInput.onControlsChanged event re-runs the same evaluation. The handler is subscribed
 * in OnEnable and removed only in OnDestroy.
 */
using TerraScape.Gameplay;
using UnityEngine;

namespace TerraScape.UI
{
    public class ConditionDependentContent : MonoBehaviour
    {
        [SerializeField] private GameObject                content;
        [SerializeField] private InputOverlayCondition[] conditions;

        public bool CanBeEnabled
        {
            get
            {
                if (this.conditions == null || this.conditions.Length == 0)
                {
                    return true;
                }

                return CheckConditions();
            }
        }

        private void Awake()
        {
            HideContent();
            TryActivate(true);
        }

        private void OnEnable()
        {
            // Removing before adding keeps a single subscription when OnEnable runs more than
            // once.
            PlayerInput.onControlsChanged -= OnControlsChanged;
            PlayerInput.onControlsChanged += OnControlsChanged;
        }

        private void OnDestroy()
        {
            PlayerInput.onControlsChanged -= OnControlsChanged;
        }

        private void HideContent(bool hide = true)
        {
            if (content != null)
            {
                content.SetActive(!hide);
            }
        }

        /// <summary>
        /// The device string is ignored; any control change re-checks the conditions.
        /// </summary>
        private void OnControlsChanged(string device)
        {
            TryActivate(true);
        }

        /// <summary>
        /// Passing false always hides the content; passing true shows it only when CanBeEnabled
        /// holds.
        /// </summary>
        public void TryActivate(bool state)
        {
            if (!state || !CanBeEnabled)
            {
                HideContent();
                return;
            }

            HideContent(false);
        }


        private bool CheckConditions()
        {
            if (this.conditions == null || this.conditions.Length == 0)
            {
                return true;
            }

            // Conditions are checked in array order, and the first invalid one returns false.
            for (int i = 0; i < this.conditions.Length; i++)
            {
                if (!this.conditions[i].IsValid())
                {
                    return false;
                }
            }

            return true;
        }
    }
}
