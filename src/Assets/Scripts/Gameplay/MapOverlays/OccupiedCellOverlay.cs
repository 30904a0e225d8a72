/*
 * Marks occupied hex cells in a fixed colour. A cell counts when its blocker is a castle or a
 * destroyed castle, or when it holds any building or merged building. Elements get the colour once
 * at creation and are shown or hidden by each cell update.
 */
using TerraScape;
using TerraScape.Configs;
using TerraScape.Map;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.Gameplay
{
    public class OccupiedCellOverlay : UiMapOverlay3D
    {
        [SerializeField] private Color occupiedColor = Color.red;
        public override void OnOverlayUpdate(HexCell hexCell)
        {
            base.OnOverlayUpdate(hexCell);     
            // Cells without an element are skipped.
            if(elements.TryGetValue(hexCell, out var overlayElement))overlayElement.Show(GetCellState(hexCell));
        }

        private bool GetCellState(HexCell hexCell)
        {
            if(hexCell.BlockerType == HexCellFeature.Castle || hexCell.BlockerType == HexCellFeature.CastleDestroyed || 
               hexCell.BuildingType != BuildingType.None || hexCell.MergedBuildingType != MergedBuildingType.None)
            {
                return true;
            }
            return false;
        }

        protected override IOverlayElement InitializeElement(HexCell hexCell, IOverlayElement overlayElement)
        {
            base.InitializeElement(hexCell, overlayElement);
            overlayElement.Show(GetCellState(hexCell), occupiedColor);
            return overlayElement;
        }
    }
}
