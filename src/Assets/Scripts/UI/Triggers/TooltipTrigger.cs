/*
 * Shows and hides a shared tooltip panel entry while a selectable UI element is hovered, using a
 * loca id, optional loca params and a points value. Hover events from the base class set isHovered
 * and take the position from the custom anchor or the pointer. TryShowTooltip then shows only when
 * hover, isHovered and pointerHover all hold. Hiding goes through the panel singleton, keyed by
 * the current loca id, on hover exit, disable and destroy.
 */
using TerraScape.Gameplay;
using TerraScape.Loca;
using TerraScape.Settings;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TerraScape.UI {
	public class TooltipTrigger : Hoverable<UnityEngine.UI.Selectable> {
		public bool isHovered { get; private set; }

		[Header("Hover delays (WaitForXYZ) will be overidden by Game Settings")]
		[SerializeField] private string tooltipLocaId = "";
		[SerializeField] private LocaTag[] locaParams;
		[SerializeField] private bool autoEnable = true;
		private bool tooltipEnabled = true;

		[SerializeField] private int points;
		[SerializeField] private Vector2 hoverOffset = new Vector2 (0, 0);
		[SerializeField] private bool useCustomWaitForSecondsOnEnter;
		[SerializeField] private bool showWhenGamepadActive = true;

		[SerializeField] private RectTransform customAnchor;

		private void Start() {
			// This overwrites any EnableTooltip call made before Start runs.
			tooltipEnabled = autoEnable;
			// Unless custom delays are chosen, the inspector delays are replaced: the enter delay
			// comes from game settings and both exit delays become zero.
			if (!useCustomWaitForSecondsOnEnter) {
				waitForSecondsOnEnter = GameSettings.defaultTooltipDelay;
				waitForSecondsOnExit = 0;
				waitForSecondsOnHoverExit = 0;
			}
		}

		private void OnDestroy() {
			HideTooltip();
		}

		protected override void OnDisable() {
			base.OnDisable();
			// Only a hovered trigger hides and clears its flags, so it comes back enabled as
			// unhovered.
			if (isHovered) {
				HideTooltip();
				pointerHover = false;
				isHovered = false;
			}
		}

		protected override void OnHover(bool hover, PointerEventData eventData, bool isGamepadHoverEmulation = false) {
			if (PlayerInput.IsGamepad && !showWhenGamepadActive)
				return;

			isHovered = hover;

			Vector3 pos;
			if (customAnchor != null) {
				pos = customAnchor.position;
			}
			else {
				// With no event data the position falls back to the origin, before hoverOffset is
				// added.
				pos = eventData != null ? eventData.position : Vector3.zero;
			}
			TryShowTooltip(hover, pos);
		}

		public void EnableTooltip(bool enable = true, string locaId = null, int points = 0) {
			tooltipEnabled = enable;
			// Points change only together with a non-empty id, so EnableTooltip(true, null, 5)
			// leaves points as they were.
			if (!string.IsNullOrEmpty(locaId)) {
				OverrideLocaId(locaId);
				OverridePoints(points);
			}
		}
		public void OverrideLocaId(string locaId) {
			tooltipLocaId = locaId;
		}
		public void OverrideLocaParams(LocaTag[] locaParams) {
			this.locaParams = locaParams;
		}
		public void OverridePoints(int points) {
			this.points = points;
		}

		public void TryShowTooltip(bool show, Vector2 position) {
			bool validShow = show && isHovered && pointerHover;

			ShowTooltip(validShow, tooltipLocaId, position, locaParams, points);
		}
		public void ShowTooltip(bool show, Vector2 position) {
			ShowTooltip(show, tooltipLocaId, position, locaParams, points);
		}
		public void ShowTooltip(bool show, string locaId, Vector2 position, LocaTag[] locaParams = null, int points = 0) {
			// A disabled trigger still lets hide requests through.
			if (!tooltipEnabled && show)
				return;

			// The id is stored even when hiding, so HideTooltip removes the entry for the id just
			// passed.
			OverrideLocaId(locaId);

			if (!show) {
				HideTooltip();
				return;
			}

			position += hoverOffset;

			if (customAnchor != null) {
				TooltipPanel.Instance.ShowTooltip(locaId, position, customAnchor, locaParams, points);
				return;
			}
			TooltipPanel.Instance.ShowTooltip(locaId, position, locaParams, points);
		}

		private void HideTooltip() {
			// Unity's bool check skips hiding when the panel instance is missing or destroyed.
			if (TooltipPanel.Instance)
				TooltipPanel.Instance.HideTooltip(tooltipLocaId);
		}
	}
}
