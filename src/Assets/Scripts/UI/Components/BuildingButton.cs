/*
 * Pooled in-world UI button tied to a hex cell. SetContent fills its localized text and icon, then
 * shows the text part, the icon part or both according to buttonType, and a click opens the
 * current game's deck tree panel. HidePooledObject returns the button to the pool by clearing its
 * cell and deactivating it.
 */
using UnityEngine;
using UnityEngine.UI;
using TerraScape.Loca;
using TerraScape.Map;
using TerraScape.Gameplay;

namespace TerraScape.UI {
	public class BuildingButton : PooledUiElement {
		[SerializeField] private Button button;
		[SerializeField] private Transform textContainer;
		[SerializeField] private TMPLocalization locaText;
		[SerializeField] private Transform imageContainer;
		[SerializeField] private Image image;
		[SerializeField] private BuildingButtonType buttonType;
		public HexCell hexCell { get { return _hexCell; } set { _hexCell = value; } }
		public override HexCell GetHexCell() {
			return hexCell;
		}
		public override void SetHexCell(HexCell hexCell) {
			this.hexCell = hexCell;
		}

		public override void Start() {
			base.Start ();
			button.onClick.AddListener(OnClick);
		}

		public void SetContent(string locaId, Sprite icon) {
			locaText.SetLoca(locaId);
			image.sprite = icon;

			textContainer.gameObject.SetActive(buttonType != BuildingButtonType.Icon);
			imageContainer.gameObject.SetActive(buttonType != BuildingButtonType.Text);

			RebuildLayout ();
		}
		private void OnClick() {
			Game.currentGame.OpenDeckTreePanel();
		}

		protected override void Hide() {
			
		}

		/// <summary>
		/// Clearing hexCell before deactivation keeps a hidden button from matching a cell in the
		/// pooling system's per-cell lookup.
		/// </summary>
		public override void HidePooledObject() {
			hexCell = null;
			gameObject.SetActive(false);
			Hide ();
			customPosition = null;
		}
	}
}
