/*
 * Shows a single localized tooltip with an optional colored points value at a given screen
 * position. The static Instance is set in Awake, looked up in the scene if still null on first
 * use, and cleared in OnDestroy. One ShowTooltip overload picks the side from where the position
 * lies on the canvas, while the other copies anchors and pivot from a given RectTransform.
 */
using DG.Tweening;
using System;
using TerraScape.Loca;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.UI {
	public class TooltipPanel : Panel {
		[SerializeField] private RectTransform tooltipRectTransform;
		[SerializeField] private RectTransform positionRectTransform;
		[SerializeField] private RectTransform textRectTransform;
		[SerializeField] private TMPLocalization tooltipLoca;
		[SerializeField] private TextMeshProUGUI pointsText;
		[SerializeField, Range(0, 0.2f), Tooltip("Distance from mouse")] private float offset_X;
		[SerializeField, Range(0, 1), Tooltip("Pivot Alignment: Bottom == 1; Center == 0.5; Top == 0")] private float offset_Y;

		[SerializeField, Range(0, 1)] private float leftFromMouseScreenRatio = 0.7f;

		[SerializeField] private Canvas canvas;

		[Header("Settings")]
		[SerializeField] private Color colorPos = Color.green;
		[SerializeField] private Color colorNeg = Color.red;

		private RectTransform rect;
		private string locaId;

		private static TooltipPanel instance;
		public static TooltipPanel Instance {
			get {
				if (instance == null)
					instance = FindObjectOfType<TooltipPanel>();
				return instance;
			}
		}

		private void Awake() {
			instance = this;
		}

		public override void Start() {
			base.Start();
			// rect is only assigned here, so the side check in the first ShowTooltip needs Start
			// to have run.
			rect = canvas.GetComponent<RectTransform>();
		}
		protected override void OnDestroy() {
			base.OnDestroy();
			instance = null;
		}

		public void ShowTooltip(string locaId, Vector2 position, LocaTag[] locaParams = null, int points = 0) {
			SetLoca(locaId, locaParams);
			tooltipRectTransform.position = position;

			// Example: canvas width 1920, ratio 0.7 and scale factor 1 give a threshold of 1344. A
			// position at x 1500 is on the right, so anchors and pivot x become 1 + offset_X,
			// while x 500 gives 0 - offset_X.
			bool rightFromMouse = position.x > rect.sizeDelta.x * leftFromMouseScreenRatio * canvas.scaleFactor;

			float targetPosX = rightFromMouse ? 1 : 0;
			float offsetX = rightFromMouse ? offset_X : -offset_X;

			positionRectTransform.anchorMin = new Vector2(targetPosX + offsetX, offset_Y);
			positionRectTransform.anchorMax = new Vector2(targetPosX + offsetX, offset_Y);
			positionRectTransform.pivot = new Vector2(targetPosX + offsetX, offset_Y);

			// A null or empty id hides the content, though the text and position were already
			// applied.
			ActivateContent(locaId != null && !string.IsNullOrEmpty(locaId));
			SetPoints(points);
			RebuildLayout();
		}

		public void ShowTooltip(string locaId, Vector2 position, RectTransform anchor, LocaTag[] locaParams = null, int points = 0) {
			SetLoca(locaId, locaParams);
			tooltipRectTransform.position = position;

			positionRectTransform.anchorMin = anchor.anchorMin;
			positionRectTransform.anchorMax = anchor.anchorMax;
			positionRectTransform.pivot = anchor.pivot;

			ActivateContent(locaId != null && !string.IsNullOrEmpty(locaId));
			SetPoints(points);
			RebuildLayout();
		}

		private void SetLoca(string locaId, LocaTag[] locaParams) {
			this.locaId = locaId;
			if (locaParams != null)
				tooltipLoca.SetLoca(locaId, locaParams);
			else
				tooltipLoca.SetLoca(locaId);
		}

		/// <summary>
		/// Zero hides the text; positive values use colorPos and negative ones use colorNeg.
		/// </summary>
		public void SetPoints(int points = 0) {
			bool showPoints = points != 0;
			pointsText.gameObject.SetActive(showPoints);
			if (showPoints) {
				string sPoints = points.ToString();
				Color c = Color.white;
				if (points > 0) {
					sPoints = points.ToString();
					c = colorPos;
				}
				else if (points < 0) {
					sPoints = points.ToString();
					c = colorNeg;
				}
				pointsText.text = sPoints;
				pointsText.color = c;
			}
		}

		/// <summary>
		/// With an id given, it hides only when that id matches the tooltip shown last, so a hide
		/// from one source doesn't close a tooltip that another source has since opened.
		/// </summary>
		public void HideTooltip(string locaId = null) {
			if (string.IsNullOrEmpty(locaId) || locaId.Equals(this.locaId)) {
				ActivateContent(false);
				tooltipLoca.SetLoca((string)null);
			}
		}
	}
}
