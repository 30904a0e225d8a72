/*
 * Acts as one row of a glossary scroll list. It forwards its required Button's clicks to an
 * assignable onClick action and exposes setters for the localized label, the unlocked or
 * undiscovered icon, the indicator and highlight objects, and the tooltip text. The owning list
 * assigns onClick and calls the setters when it fills the row.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TerraScape.Loca;
using UnityEngine.Serialization;

namespace TerraScape.UI
{

    /// <summary>
    /// RequireComponent guarantees that GetComponent&lt;Button&gt;() in Start finds a Button.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class GlossaryScrollEntry : MonoBehaviour
    {
        [SerializeField]
        private TMPLocalization loca;
        [SerializeField]
        private GameObject indicator;
        [SerializeField]
        private GameObject highlight;
        [SerializeField]
        private GameObject iconContainer;
        [SerializeField]
        private Image icon;
        [SerializeField]
        private GameObject undiscoveredContainer;
        [SerializeField]
        private TooltipTrigger tooltipTrigger;

        /// <summary>
        /// Assigned by the owning list and invoked on every button click. If nothing is assigned,
        /// clicks do nothing.
        /// </summary>
        public Action onClick;

        private void Start()
        {
            GetComponent<Button>().onClick.AddListener(OnClick);
        }

        /// <summary>
        /// Removes the listener that Start added.
        /// </summary>
        private void Destroy()
        {
            GetComponent<Button>().onClick.RemoveListener(OnClick);
        }


        public void SetLoca(string locaId)
        {
            loca.SetLoca(locaId);
        }

        public void SetLocaAndIndicator(string locaId, bool showIndicator, bool showHighlight = false)
        {
            loca.SetLoca(locaId);
            SetIndicatorVisible(showIndicator);
            SetHighlightVisible(showHighlight);
        }

        /// <summary>
        /// The locaId here goes to the tooltip, not to the row's label.
        /// </summary>
        public void SetIconAndIndicator(Sprite icon, string locaId, bool isUnlocked, bool showIndicator, bool showHighlight = false)
        {
            SetIcon(icon, isUnlocked);
            SetIndicatorVisible(showIndicator);
            SetHighlightVisible(showHighlight);
            SetTooltipLoca(locaId);
        }

        /// <summary>
        /// Does nothing when no icon Image is assigned. For a locked entry, the sprite is left
        /// unchanged and the undiscovered container is shown instead of the icon container.
        /// </summary>
        private void SetIcon(Sprite icon, bool isUnlocked)
        {
            if (this.icon == null)
                return;

            if (isUnlocked)
            {
                this.icon.sprite = icon;
                iconContainer.SetActive(true);
                undiscoveredContainer.SetActive(false);
            }
            else
            {
                iconContainer.SetActive(false);
                undiscoveredContainer.SetActive(true);
            }
        }

        public void SetIndicatorVisible(bool show)
        {
            indicator.SetActive(show);
        }
        public void SetHighlightVisible(bool show)
        {
            highlight.SetActive(show);
        }

        public void SetTooltipLoca(string locaId)
        {
            tooltipTrigger?.OverrideLocaId(locaId);
        }

        private void OnClick()
        {
            onClick?.Invoke();
        }
    }
}
