/*
 * Shows a feature icon above each cell in 3D space, using a type-indexed table built from the map
 * feature config before the base overlay is created. Both InitializeElement and OnOverlayUpdate
 * call SetIcon, which looks only at the cell's current feature type. SetIcon hides the element
 * instead of destroying it when there is no sprite. SetCellPosition pushes the element's local z
 * further out as the cell gets higher.
 */
using System.Collections.Generic;
using TerraScape.Configs;
using UnityEngine;

namespace TerraScape.Gameplay
{
    public class ResourcesOverlay3D : UiMapOverlay3D
    {
        private Dictionary<HexCellFeature, MapFeature> featuresTable = new Dictionary<HexCellFeature, MapFeature>();
        /// <summary>
        /// Cached config reference, only read while the table is being filled.
        /// </summary>
        private MapFeatures mapFeatures;

        public override void CreateOverlay(Transform parent, RectTransform buttonContainer)
        {
            InitializeMapFeatures();
            base.CreateOverlay(parent, buttonContainer);
        }

        private void InitializeMapFeatures()
        {
            mapFeatures = Configs.Configurations._configs.mapFeatures;
            for (int i = 0; i < mapFeatures.GetAllMapFeatures().Count; i++)
            {
                if (mapFeatures.GetAllMapFeatures()[i].FeatureType != Configs.HexCellFeature.None)
                {
                    featuresTable.TryAdd(mapFeatures.GetAllMapFeatures()[i].FeatureType, mapFeatures.GetAllMapFeatures()[i]);
                }
            }
        }

        protected override IOverlayElement InitializeElement(Map.HexCell hexCell, IOverlayElement overlayElement)
        {
            base.InitializeElement(hexCell, overlayElement);
            SetIcon(hexCell, overlayElement);
            return overlayElement;
        }

        public override void OnOverlayUpdate(Map.HexCell hexCell)
        {
            base.OnOverlayUpdate(hexCell);
            // Only cells that already own an element are refreshed. Cells without one are left to
            // the base update.
            if(elements.TryGetValue(hexCell, out IOverlayElement overlayElement))
            {
                SetIcon(hexCell, overlayElement);
            }
        }

        protected override void SetCellPosition(IOverlayElement overlayElement, Map.HexCell hexCell)
        {

            Vector3 centerPosition = overlayElement.GetLocalPosition();
            // Worked example: a cell at height y 0.5 gives z -2.5, which Min keeps. A cell at y
            // -0.5 gives -1.5, which is clamped to -1.9. Underwater cells then move another 0.1
            // outward, and Z_Offset is applied last.
            centerPosition.z = -(hexCell.transform.localPosition.y + 2f);
            centerPosition.z = Mathf.Min(centerPosition.z, -1.9f);
            if (hexCell.IsUnderwater)
            {
                centerPosition.z += -0.1f;
            }
            centerPosition.z += -Z_Offset;
            overlayElement.SetLocalPosition(centerPosition);
        }

        private void SetIcon(Map.HexCell hexCell, IOverlayElement overlayElement)
        {
            // Unlike the 2D overlay, blockers are ignored here. The element is shown before its
            // icon is switched.
            if (TryGetIcon(hexCell.CurrentFeatureType, out Sprite sprite))
            {
                overlayElement.Show(true);
                overlayElement.SwitchIcon(sprite);
                return;
            }

            overlayElement.Show(false);
        }

        private bool TryGetIcon(HexCellFeature hexCellFeature, out Sprite sprite)
        {
            sprite = null;

            if (featuresTable.TryGetValue(hexCellFeature, out MapFeature feature))
            {
                // Always uses the unbaked image, since this class has no baked-icon option.
                sprite = feature.Image;
            }

            if (sprite != null)
                return true;
            return false;
        }
    }
}
