/*
 * Colors one 3D overlay element per cell by build state and cycles the overlay through three
 * modes: every element shown, only buildable cells shown, and off. Element colors are set when the
 * base class creates each element and again on every cell update. Cells holding a building, a
 * merged building or a rock blocker have their element hidden by TryDisableHighlight.
 * ToggleOverlay moves to the next mode, and the enable and disable overrides keep the stored mode
 * in step with the base class.
 */
using TerraScape.Configs;
using TerraScape.Map;
using UnityEngine;

namespace TerraScape.Gameplay
{
	public class BuildableMultiStateCellOverlay : UiMapOverlay3D
	{
		[Header("Colors")]
		[SerializeField] Color buildableColor = Color.green;
		[SerializeField] Color occupiedColor = Color.red;
		[SerializeField] Color blockedColor = Color.gray;

		/// <summary>
		/// The current display mode; ToggleOverlay moves it None to All to Buildable and back to
		/// None.
		/// </summary>
		enum HighlightType
		{
			All,
			None,
			Buildable,
		}

		HighlightType currentHighlightType = HighlightType.None;

		public override void OnOverlayUpdate(HexCell hexCell)
		{
			base.OnOverlayUpdate(hexCell);

			if (elements.TryGetValue(hexCell, out IOverlayElement element))
			{
				element.Show(true, GetHighlightColor(hexCell));
				// After recoloring, a cell that is occupied or rock-blocked is hidden again, so an
				// update cannot bring back an element that the buildable filter hid.
				TryDisableHighlight(hexCell, element);
			}
		}

		public override void OnOverlayEnable()
		{
			base.OnOverlayEnable();

			foreach (var item in elements)
			{
				// Turns back on any element whose GameObject is inactive, so every cell is visible
				// again in the All mode.
				if (item.Value.GetGameObject().activeSelf == false)
				{
					item.Value.GetGameObject().SetActive(true);
				}
			}

			currentHighlightType = HighlightType.All;
		}

		public override void OnOverlayDisable()
		{
			base.OnOverlayDisable();
			currentHighlightType = HighlightType.None;
		}

		public override void ToggleOverlay()
		{

			// With the mode at None the overlay is enabled (All); from All, occupied cells are
			// filtered out (Buildable); from Buildable it is switched off (None).
			if (currentHighlightType == HighlightType.None)
			{
				OnOverlayEnable();
			}
			else if (currentHighlightType == HighlightType.All)
			{
				HighlightBuildable();
			}
			else
			{
				OnOverlayDisable();
			}
		}

		private void HighlightBuildable()
		{
			currentHighlightType = HighlightType.Buildable;
			foreach (var item in elements)
			{
				TryDisableHighlight(item.Key, item.Value);
			}
		}

		private void TryDisableHighlight(HexCell hexCell, IOverlayElement overlayElement)
		{
			// Hides the element if the cell has a building, a merged building, a placedRock
			// blocker or a Rocks blocker; free cells are left as they are.
			if (hexCell.BuildingType != BuildingType.None || hexCell.MergedBuildingType != MergedBuildingType.None || hexCell.BlockerType == HexCellFeature.placedRock || hexCell.BlockerType == HexCellFeature.Rocks) { overlayElement.Show(false); }
		}

		private Color GetHighlightColor(HexCell hexCell)
		{
			// Example: a cell with no buildings and a Rocks blocker fails the None test and gets
			// occupiedColor, and the next line leaves it that way; only placedRock turns it
			// blockedColor.
			Color color = hexCell.BuildingType == BuildingType.None && hexCell.MergedBuildingType == MergedBuildingType.None && hexCell.BlockerType == HexCellFeature.None ? buildableColor : occupiedColor;
			color = hexCell.BlockerType == HexCellFeature.placedRock ? blockedColor : color;
			return color;
		}

		protected override IOverlayElement InitializeElement(HexCell hexCell, IOverlayElement overlayElement)
		{
			base.InitializeElement(hexCell, overlayElement);
			// The base call registers and positions the element; coloring comes after it so every
			// new element starts with its state color.
			overlayElement.Show(true, GetHighlightColor(hexCell));
			return overlayElement;
		}
	}

}
