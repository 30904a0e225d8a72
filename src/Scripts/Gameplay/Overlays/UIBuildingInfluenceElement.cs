/*
 * A per-cell preview element showing the points that a cell's building, feature, blocker and
 * merged building contribute. Show(state, index) reads the index-th influence-cell data from
 * PreviewSystem and fills all four sections before the base show runs. Each section is visible
 * only when its points are nonzero. A visible section shows the baked icon of the cell's object
 * and a number tinted with the configured positive or negative color. The world position comes
 * from that data rather than from a cached value set through SetWorldPosition.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.Gameplay
{
    public class UIBuildingInfluenceElement : UIOverlayCellElement
    {
        [Header("Content")]
        [SerializeField]
        private RectTransform content;
        [SerializeField]
        private CanvasGroup rootCanvasGroup;

        [Header("Feature")]
        [SerializeField]
        private Image featureImage;
        [SerializeField]
        private TextMeshProUGUI featureAmount;
        [SerializeField]
        private GameObject featureContainer;
        [Header("Blocker")]
        [SerializeField]
        private Image blockerImage;
        [SerializeField]
        private TextMeshProUGUI blockerAmount;
        [SerializeField]
        private GameObject blockerContainer;
        [Header("Building")]
        [SerializeField]
        private Image buildingImage;
        [SerializeField]
        private Image buildingBackground;
        [SerializeField]
        private TextMeshProUGUI buildingAmount;
        [SerializeField]
        private GameObject buildingContainer;
        [Header("Merged Building")]
        [SerializeField]
        private Image mergedBuildingImage;
        [SerializeField]
        private Image mergedBuildingBackground;
        [SerializeField]
        private TextMeshProUGUI mergedBuildingAmount;
        [SerializeField]
        private GameObject mergedBuildingContainer;

        /// <summary>
        /// These defaults apply only until Awake replaces them with the preview settings from
        /// config.
        /// </summary>
        private Color positiveColor = Color.green;
        private Color negativeColor = Color.red;
        private Vector3 worldPosition = Vector3.zero;
        #region Unity Callbacks
        private void Awake()
        {
            positiveColor = Configs.Configurations._configs.buildingPreviewSettings.uiPositivePreviewPointsColor;
            negativeColor = Configs.Configurations._configs.buildingPreviewSettings.uiNegativePreviewPointsColor;
            // All four sections start hidden, and each Set method shows its own section again when
            // it has points.
            featureContainer.SetActive(false);
            buildingContainer.SetActive(false);
            mergedBuildingContainer.SetActive(false);
            blockerContainer.SetActive(false);
        }
        #endregion

        public override void Show(bool state, int index)
        {
            // The data is read even when hiding, so the index must be valid for hide calls as
            // well.
            SetData(PreviewSystem.GetInflunceCellData(index));
            base.Show(state, index);
        }

        public override void SetPosition(Vector2 position)
        {
            // Writes the transform's position directly, unlike the base method, which sets the
            // anchored position.
            transform.position = position;
        }

        public override Vector3 GetWorldPosition()
        {
           return worldPosition;
        }

        #region Set Data
        private void SetData(PreviewSystem.InfluenceCellData data)
        {
            // Cached here so that GetWorldPosition returns the position of the previewed cell.
            worldPosition = data.GetPosition();
            SetBuilding(data);
            SetFeature(data);
            SetBlocker(data);
            SetMergedBuilding(data);
        }

        private void SetBuilding(PreviewSystem.InfluenceCellData data)
        {
            // Either kind of points shows the section, but keepPoints is displayed only when
            // buildingPoints is zero. For example, 0 and 3 shows "3", while -2 and 3 shows "-2".
            if(data.buildingPoints != 0 || data.keepPoints != 0)
            {
                // If the cell has no building, the previous sprite is left in place.
                if (data.cell.BuildingType != Configs.BuildingType.None)
                {
                    var building = Configs.Configurations._configs.buildings.GetBuildingByType(data.cell.BuildingType);
                    // The sprite is only reassigned when it actually differs from the current one.
                    if (buildingImage.sprite != building.BakedImage)
                        buildingImage.sprite = building.BakedImage;
                }
                SetText(buildingAmount, data.buildingPoints == 0 ? data.keepPoints : data.buildingPoints);
                SetContainerState(buildingContainer, true);
                return;
            }
            SetContainerState(buildingContainer, false);
        }

        private void SetFeature(PreviewSystem.InfluenceCellData data)
        {
            // Zero feature points hide the section even when the cell has a feature.
            if (data.featurePoints != 0)
            {
                if(data.cell.CurrentFeatureType != Configs.HexCellFeature.None)
                {
                    var feature = Configs.Configurations._configs.mapFeatures.GetMapFeatureByType(data.cell.CurrentFeatureType);
                    if (featureImage.sprite != feature.BakedImage)
                        featureImage.sprite = feature.BakedImage;
                }
                SetText(featureAmount, data.featurePoints);
                SetContainerState(featureContainer, true);
                return;
            }
            SetContainerState(featureContainer, false);
        }

        private void SetBlocker(PreviewSystem.InfluenceCellData data)
        {
            if (data.blockerPoints != 0)
            {
                if (data.cell.BlockerType != Configs.HexCellFeature.None)
                {
                    var blocker = Configs.Configurations._configs.mapFeatures.GetMapFeatureByType(data.cell.BlockerType);
                    if (blockerImage.sprite != blocker.BakedImage)
                        blockerImage.sprite = blocker.BakedImage;
                }
                SetText(blockerAmount, data.blockerPoints);
                SetContainerState(blockerContainer, true);
                return;
            }
            SetContainerState(blockerContainer, false);
        }

        private void SetMergedBuilding(PreviewSystem.InfluenceCellData data)
        {
            // Follows the same pattern as the other sections, but the icon comes from the merged
            // building config.
            if (data.mergedBuildingPoints != 0)
            {
                if (data.cell.MergedBuildingType != Configs.MergedBuildingType.None)
                {
                    var mergedBuilding = Configs.Configurations._configs.mergedBuildings.GetMergedBuildingByType(data.cell.MergedBuildingType);
                    if (mergedBuildingImage.sprite != mergedBuilding.BakedImage)
                        mergedBuildingImage.sprite = mergedBuilding.BakedImage;
                }
                SetText(mergedBuildingAmount, data.mergedBuildingPoints);
                SetContainerState(mergedBuildingContainer, true);
                return;
            }
            SetContainerState(mergedBuildingContainer, false);
        }

        private void SetContainerState(GameObject container, bool state)
        {
            // Skips SetActive when the container is already in the requested state.
            if (container.activeSelf != state)
                container.SetActive(state);
        }

        private void SetText(TextMeshProUGUI textField, int points)
        {
            // Every caller passes a nonzero value, so the sign alone picks the color. For example,
            // 5 uses the positive color and -4 the negative one.
            SetTextColor(textField, points > 0 ? positiveColor : negativeColor);
            textField.text = points.ToString();
        }

        private void SetTextColor(TextMeshProUGUI textField, Color color)
        {
            if (textField.color != color)
                textField.color = color;
        }
        #endregion
    }
}
