/*
 * Adapts the overlay toggle for the radial menu. InitializeAsRadial finds its MapOverlay by the
 * Inspector type, stores the menu's select callback and routes clicks to OnToggle. That flips the
 * overlay and then notifies the menu. UpdateButtons copies the overlay's active flag back onto the
 * toggle.
 */
using System;
using TerraScape.Gameplay;
using TerraScape.Map;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.UI
{
    public class UiRadialOverlayToggle : UIOverlayToggle, IRadialMenuButton
    {
        [SerializeField] private MapOverlayManager.OverlayType overlayType = default;
        [SerializeField] private Image hitbox = default; 

        private Action onRadialSelect = default;

        public Button Button => button;

        public Image Icon => image;

        public Image Hitbox => hitbox;

        public bool IsInteractable => true;

        public bool IsRadialButton { get; set; }

        protected override void Awake()
        {
            // prevents Awake method call of UISpriteButton to be used.
        }

        public void InitializeAsRadial(Action onSelect)
        {
            IsRadialButton = true;

            onRadialSelect = onSelect;

            Initialize(MapOverlayManager.Instance.GetMapOverlayByType(overlayType));

            // Each call adds another listener, so call this once per button.
            button.onClick.AddListener(OnToggle);
        }

        public void SetInteractable(bool interactable)
        {
            button.interactable = interactable;
        }

        /// <summary>
        /// The cell is ignored; the overlay's own flag decides the state, so the button matches
        /// even after the overlay changed elsewhere.
        /// </summary>
        public void UpdateButtons(HexCell cell)
        {
            SetState(mapOverlay.IsActive);
        }

        public override void OnToggle()
        {
            base.OnToggle();

            // Runs after base.OnToggle, so the overlay has already flipped when the menu reacts.
            onRadialSelect?.Invoke();
        }
    }
}
