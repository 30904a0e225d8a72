/*
 * Shows a preview cell's point influences in a pool of icon-and-number slots. Show fetches the
 * cell's data from PreviewSystem by index. SetData then fills slots in a fixed order: building,
 * feature, blocker, merged building. Each category takes the next free slot only when its points
 * are nonzero, and the leftover slots are hidden. activeCount is the shared slot cursor, reset on
 * each SetData. The influences array needs a slot for every nonzero category, up to four.
 */
using System;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Map;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.UI
{
    public class UIInfluenceElement : UIOverlayCellElement
    {
        [SerializeField] private Influence[] influences = default;

        /// <summary>
        /// These are used only until Awake replaces them with the configured preview colors.
        /// </summary>
        private Color positiveColor = Color.green;
        private Color negativeColor = Color.red;

        /// <summary>
        /// Index of the next free slot; from here to the end of the array, slots get hidden.
        /// </summary>
        private int activeCount = 0;

        /// <summary>
        /// One Inspector slot. The state, sprite and color setters skip writes when nothing
        /// changed.
        /// </summary>
        [Serializable]
        private class Influence
        {
            [SerializeField] private GameObject container = default;
            [SerializeField] private Image image = default;
            [SerializeField] private TextMeshProUGUI textField = default;

            public void Update(bool state, string text, Color textColor, Sprite sprite, float scale = 1f)
            {
                SetContainerState(state);
                SetContainerTransforms(scale);
                SetText(text, textColor);
                SetSprite(sprite);
            }

            public void SetContainerState(bool state)
            {
                if (container.activeSelf != state)
                {
                    container.SetActive(state);
                }
            }

            public void SetContainerTransforms(float scale = 1f)
            {
                container.transform.localScale = new Vector3(scale, scale, scale);
            }

            public void SetText(string text, Color color)
            {
                SetTextColor(color);
                textField.text = text;
            }

            public void SetSprite(Sprite sprite)
            {
                if (image.sprite != sprite)
                {
                    image.sprite = sprite;
                }
            }

            private void SetTextColor(Color color)
            {
                if (textField.color != color)
                {
                    textField.color = color;
                }
            }
        }

        private void Awake()
        {
            positiveColor = Configurations._configs.buildingPreviewSettings.uiPositivePreviewPointsColor;
            negativeColor = Configurations._configs.buildingPreviewSettings.uiNegativePreviewPointsColor;
        }

        /// <summary>
        /// Data is applied before base.Show runs, so the slots and cachedWorldPosition are already
        /// set.
        /// </summary>
        public override void Show(bool state, int index)
        {
            SetData(PreviewSystem.GetInflunceCellData(index));
            base.Show(state, index);
        }

        public override void SetPosition(Vector2 position)
        {
            transform.position = position;
        }

        /// <summary>
        /// Returns the position stored by the last SetData.
        /// </summary>
        public override Vector3 GetWorldPosition() => cachedWorldPosition;

        private void SetData(PreviewSystem.InfluenceCellData data)
        {
            activeCount = 0;

            cachedWorldPosition = data.GetPosition();

            SetBuilding(data);
            SetFeature(data);
            SetBlocker(data);
            SetMergedBuilding(data);

            DisableUnusedInfluenceContainer();
        }

        /// <summary>
        /// E.g. with four slots and only building and feature points, activeCount is 2 and slots 2
        /// and 3 are hidden.
        /// </summary>
        private void DisableUnusedInfluenceContainer()
        {
            for (int i = activeCount; i < influences.Length; i++)
            {
                influences[i].SetContainerState(false);
            }
        }

        private void SetBuilding(PreviewSystem.InfluenceCellData data)
        {
            // Building and keep points share one slot, and buildingPoints wins when it is nonzero.
            // E.g. building 0 and keep -2 shows "-2" in the negative color; building 3 and keep 5
            // shows "3".
            if (data.buildingPoints != 0 || data.keepPoints != 0)
            {
                BuildingType type = data.cell.BuildingType;
                Sprite sprite = null;

                if (type != BuildingType.None)
                {
                    sprite = Configurations._configs.buildings.GetBuildingByType(type).Image;
                }

                int points = data.buildingPoints == 0 ? data.keepPoints : data.buildingPoints;

                // points cannot be zero here, so its sign alone picks the color.
                Color pointsColor = points > 0 ? positiveColor : negativeColor;

                influences[activeCount].Update(state: true, text: points.ToString(), textColor: pointsColor, sprite: sprite);
                ++activeCount;
            }
        }

        /// <summary>
        /// Same slot pattern as SetBuilding, with the sprite taken from map feature configuration;
        /// with no feature type, only the number shows.
        /// </summary>
        private void SetFeature(PreviewSystem.InfluenceCellData data)
        {
            if (data.featurePoints != 0)
            {
                HexCellFeature type = data.cell.CurrentFeatureType;
                Sprite sprite = null;

                if (type != HexCellFeature.None)
                {
                    sprite = Configurations._configs.mapFeatures.GetMapFeatureByType(type).Image;
                }

                Color pointsColor = data.featurePoints > 0 ? positiveColor : negativeColor;

                influences[activeCount].Update(state: true, text: data.featurePoints.ToString(), textColor: pointsColor, sprite: sprite);
                ++activeCount;
            }
        }

        /// <summary>
        /// Blocker types use HexCellFeature too, so their sprite comes from the same map feature
        /// configuration.
        /// </summary>
        private void SetBlocker(PreviewSystem.InfluenceCellData data)
        {
            if (data.blockerPoints != 0)
            {
                HexCellFeature type = data.cell.BlockerType;
                Sprite sprite = null;

                if (type != HexCellFeature.None)
                {
                    sprite = Configurations._configs.mapFeatures.GetMapFeatureByType(type).Image;
                }

                Color pointsColor = data.blockerPoints > 0 ? positiveColor : negativeColor;

                influences[activeCount].Update(state: true, text: data.blockerPoints.ToString(), textColor: pointsColor, sprite: sprite);
                ++activeCount;
            }
        }

        /// <summary>
        /// Filled last, so it takes the slot after any of the other three categories.
        /// </summary>
        private void SetMergedBuilding(PreviewSystem.InfluenceCellData data)
        {
            if (data.mergedBuildingPoints != 0)
            {
                MergedBuildingType type = data.cell.MergedBuildingType;
                Sprite sprite = null;

                if (type != MergedBuildingType.None)
                {
                    sprite = Configurations._configs.mergedBuildings.GetMergedBuildingByType(type).Image;
                }

                Color pointsColor = data.mergedBuildingPoints > 0 ? positiveColor : negativeColor;

                influences[activeCount].Update(state: true, text: data.mergedBuildingPoints.ToString(), textColor: pointsColor, sprite: sprite);
                ++activeCount;
            }
        }

    }
}
