/*
 * Highlights hex cells free for building in a configurable color, by overriding the cell filter
 * and element setup of UiMapOverlay3D.
 */
using TerraScape.Configs;
using TerraScape.Map;
using UnityEngine;

namespace TerraScape.Gameplay
{
	public class BuildableCellOverlay : UiMapOverlay3D
	{
		[Header("Buildable Cell Overlay")]
		[SerializeField] Color buildableColor = Color.green;

		protected override bool IsValidCell(HexCell hexCell)
		{
			if (hexCell.IsGhostCell || hexCell.IsHalfOrThirdCell) { return false; }
			// A cell counts as occupied if it has either a single or a merged building.
			if (hexCell.BuildingType != BuildingType.None || hexCell.MergedBuildingType != MergedBuildingType.None) { return false; }
			if (hexCell.BlockerType != HexCellFeature.None) { return false; }
			return true;
		}

		protected override IOverlayElement InitializeElement(HexCell hexCell, IOverlayElement overlayElement)
		{
			// Base setup runs first, then the element is shown in buildableColor; the caller's
			// element is returned, not the base result.
			base.InitializeElement(hexCell, overlayElement).Show(true, buildableColor);
			return overlayElement;
		}
	}

}
