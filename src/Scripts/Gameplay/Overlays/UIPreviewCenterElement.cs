/*
 * The center element of a placement preview, showing the total points and the biome points.
 * Show(true, index) only records the index and position and subscribes to
 * PreviewSystem.onCompleteUpdateData. When that event fires, the handler unsubscribes, fills in
 * the biome and total, and only then makes the element visible. The total's color comes from a
 * quality-to-color table set in the inspector, with separate colors for negative or unbudgeted
 * totals.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.Gameplay
{
    public class UIPreviewCenterElement : UIOverlayCellElement
    {
        [System.Serializable]
        private struct QualityColors
        {
            /// <summary>
            /// Maps a points quality tier to the color used for the total. Only the first entry for
            /// a given tier is ever used.
            /// </summary>
            public Configs.PointsQuality quality;
            public Color color;
        }

        [SerializeField]
        private List<QualityColors> qualityColors = new List<QualityColors>();

        [Header("Total Amount")]
        [SerializeField]
        private TextMeshProUGUI totalAmountField;
        [SerializeField]
        private Image totalAmountBorder;

        [Header("Biome")]
        [SerializeField]
        private GameObject biomeContainer;
        [SerializeField]
        private Image biomeImage;
        [SerializeField]
        private TextMeshProUGUI biomeAmountField;

        /// <summary>
        /// These defaults stay white until Awake reads the configured colors.
        /// </summary>
        private Color defaultTotalPointsColor = Color.white;
        private Color totalNegativePointsColor = Color.white;

        #region Unity Callbacks
        private void Awake()
        {
            defaultTotalPointsColor = Configs.Configurations._configs.buildingPreviewSettings.uiDefaultTotalPointsColor;
            totalNegativePointsColor = Configs.Configurations._configs.buildingPreviewSettings.uiNegativeTotalPointsColor;
        }
        #endregion

        public override void Show(bool state, int index)
        {
            if(state)
            {
                childIndex = index;
                cachedWorldPosition = PreviewSystem.GetInflunceCellData(index).GetPosition();
                // This is a one-shot subscription: the handler removes itself the first time it
                // runs.
                PreviewSystem.onCompleteUpdateData += OnCompleteUpdateData;
                return;
            }

            // Hiding goes straight to the base method without refreshing any data.
            base.Show(state, childIndex);
        }

        private void OnCompleteUpdateData()
        {
            PreviewSystem.onCompleteUpdateData -= OnCompleteUpdateData;
            SetCenterData();
            // Calls the single-argument base Show, which switches the GameObject, so this override
            // is not entered again.
            Show(true);
        }

        public override void SetPosition(Vector2 position)
        {
            transform.position = position;
        }

        public override Vector3 GetWorldPosition()
        {
            return cachedWorldPosition;
        }

        #region Set Data
        private void SetCenterData()
        {
            SetBiome();
            SetTotalPoints();
        }

        private void SetTotalPoints()
        {
            int points = PreviewSystem.GetTotalPoints();
            Color color = GetColor(points);
            // The border and the number share the same color.
            totalAmountField.text = points.ToString();
            totalAmountBorder.color = color;
            totalAmountField.color = color;
        }

        private Configs.PointsQuality GetCurrentPointsQuality(int points, int pointsBudget)
        {
            return Configs.Configurations._configs.buildings.GetPointsQuality(points, pointsBudget);
        }

        private Color GetColor(int points)
        {
            Color color = defaultTotalPointsColor;
            int budget = PreviewSystem.GetPointsBudget();
            // A non-negative total with a positive budget takes the color of its quality tier, or
            // the default color if no tier matches. A negative total takes the negative color. A
            // total of 0 with a budget of 0 falls through to the default color.
            if (points >= 0 && budget > 0)
            {
                var quality = GetCurrentPointsQuality(points, budget);
                for (int i = 0; i < qualityColors.Count; i++)
                {
                    if (qualityColors[i].quality == quality)
                    {
                        return qualityColors[i].color;
                    }
                }
                return color;
            }
            else if(points < 0)
            {
                return totalNegativePointsColor;
            }
            return color;
        }

        private void SetBiome()
        {
            int amount = PreviewSystem.GetBiomePoints();
            PreviewSystem.InfluenceCellData data = PreviewSystem.GetInflunceCellData(childIndex);
            // Only the sign of the biome points picks the positive or negative preview color.
            Color color = Configs.Configurations._configs.buildingPreviewSettings.uiPositivePreviewPointsColor;
            if (amount < 0)
            {
                color = Configs.Configurations._configs.buildingPreviewSettings.uiNegativePreviewPointsColor;
            }

            biomeAmountField.text = amount.ToString();
            if(biomeAmountField.color != color)
            {
                biomeAmountField.color = color;
            }
            // The biome icon is set from the cell at childIndex even when the amount is zero and
            // the container ends up hidden.
            biomeImage.sprite = Configs.Configurations._configs.mapBiomes.GetBiomeByType(data.cell.CurrentBiome).Image;
            SetBiomeContainerState(amount != 0);
        }

        private void SetBiomeContainerState(bool state)
        {
            if (biomeContainer.activeSelf != state)
                biomeContainer.SetActive(state);
        }
        #endregion
    }
}
