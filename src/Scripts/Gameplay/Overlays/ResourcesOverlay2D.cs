/*
 * Shows a 2D icon on each map cell that holds a feature or a blocker. The configured map features
 * are indexed by type before the base overlay is built. IsValidCell decides which cells get an
 * element. SetIcon prefers the feature icon, falls back to the blocker icon, and destroys the
 * element when neither has a sprite.
 */
using System.Collections.Generic;
using TerraScape.Configs;
using UnityEngine;

namespace TerraScape.Gameplay
{
    public class ResourcesOverlay2D : UiMapOverlay2D
    {
        [SerializeField]
        private bool showWaterIcons;
        /// <summary>
        /// Lookup from feature type to its config entry, filled each time CreateOverlay runs.
        /// </summary>
        private Dictionary<HexCellFeature, MapFeature> featuresTable = new Dictionary<HexCellFeature, MapFeature>();

        public override void CreateOverlay(Transform parent, RectTransform buttonContainer)
        {
            // The table is filled before the base call so that icon lookups have data when
            // elements are built.
            InitializeMapFeatures();
            base.CreateOverlay(parent, buttonContainer);
        }

        protected override bool IsValidCell(Map.HexCell hexCell)
        {
            // Ghost cells and half or third cells never get an icon, whatever they contain.
            if (hexCell.IsGhostCell || hexCell.IsHalfOrThirdCell)
                return false;
            return hexCell.CurrentFeatureType != HexCellFeature.None || hexCell.BlockerType != HexCellFeature.None;
        }

        private void InitializeMapFeatures()
        {
            var mapFeatures = Configs.Configurations._configs.mapFeatures;
            for (int i = 0; i < mapFeatures.GetAllMapFeatures().Count; i++)
            {
                if(mapFeatures.GetAllMapFeatures()[i].FeatureType != Configs.HexCellFeature.None)
                {
                    // TryAdd keeps the first config entry for a repeated type and silently skips
                    // any later ones.
                    featuresTable.TryAdd(mapFeatures.GetAllMapFeatures()[i].FeatureType, mapFeatures.GetAllMapFeatures()[i]);
                }
            }
        }

        protected override void SetIcon(Map.HexCell hexCell, IOverlayElement overlayElement)
        {
            if(TryGetIcon(hexCell.CurrentFeatureType, out Sprite sprite))
            {
                overlayElement.SwitchIcon(sprite);
                return;
            }

            if(TryGetIcon(hexCell.BlockerType, out Sprite blockerSprite))
            {
                overlayElement.SwitchIcon(blockerSprite);
                return;
            }
            // No usable sprite was found. This happens, for example, when the type has no table
            // entry or its image is null, and the element is then removed for this cell.
            DestroyUiElement(hexCell, overlayElement);
        }

        private bool TryGetIcon(HexCellFeature hexCellFeature, out Sprite sprite)
        {
            sprite = null;
            if (featuresTable.TryGetValue(hexCellFeature, out MapFeature feature))
            {
                // The inherited useBakedIcon flag decides between the baked image and the plain
                // image.
                sprite = useBakedIcon ? feature.BakedImage : feature.Image;
            }

            if (sprite != null)
                return true;
            return false;
        }
    }
}
