/*
 * Shows a colored element over every cell: one color for rock-blocked cells, one for occupied
 * cells and one for free cells, set when an element is created and refreshed on each cell update.
 */
using TerraScape.Configs;
using TerraScape.Map;
using TerraScape.Utilities;
using UnityEngine;

namespace TerraScape.Gameplay
{
	public class BuildableShowAllCellOverlay : UiMapOverlay3D
	{
		[Header("Colors")]
		[SerializeField] Color buildableColor = Color.green;
		[SerializeField] Color occupiedColor = Color.red;
		[SerializeField] Color blockedColor = Color.gray;

		public override void OnOverlayUpdate(HexCell hexCell)
		{
			base.OnOverlayUpdate(hexCell);

			if (elements.TryGetValue(hexCell, out IOverlayElement element))
			{
				element.Show(true, GetHighlightColor(hexCell));
			}
		}

		private Color GetHighlightColor(HexCell hexCell)
		{
			// Rocks are checked first, so a blocked cell shows blockedColor even if it also has a
			// building.
			if (hexCell.BlockerType == HexCellFeature.placedRock || hexCell.BlockerType == HexCellFeature.Rocks) { return blockedColor; }
			else if (hexCell.BuildingType != BuildingType.None || hexCell.MergedBuildingType != MergedBuildingType.None) { return occupiedColor; }

			// Any cell with no building and no placedRock or Rocks blocker, including one with
			// another blocker type, counts as buildable.
			return buildableColor;
		}

		protected override IOverlayElement InitializeElement(HexCell hexCell, IOverlayElement overlayElement)
		{
			base.InitializeElement(hexCell, overlayElement);
			overlayElement.Show(true, GetHighlightColor(hexCell));
			return overlayElement;
		}
	}

}
