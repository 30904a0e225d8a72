/*
 * Shows a pooled, animated label that breaks a hex cell's point total into up to four rows:
 * feature, blocker, building and merged building. Each row's setter stores a nonzero value, pulls
 * the row's icon and background from the shared configurations, colors the number by sign, enables
 * the row and its container, and activates the element. The label follows its cell on screen
 * through the base class's per-frame positioning. When the cell is cleared to play the closing
 * animation, the previous cell is remembered so the label stays in place. Hiding resets all stored
 * values so a pooled instance starts empty when reused.
 */
using DG.Tweening;
using DG.Tweening.Core;
using TMPro;
using TerraScape.Animations;
using TerraScape.Configs;
using TerraScape.Map;
using TerraScape.Utilities;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace TerraScape.UI
{
    public class PointsRangeLabelAnimated : PooledUiElement
    {
        /// <summary>
        /// SetPoints uses colorPos for positive values and colorNeg for negative ones, and falls
        /// back to white for zero.
        /// </summary>
        [Header("Settings")]
        [SerializeField] private Color colorPos = Color.green;
        [SerializeField] private Color colorNeg = Color.red;
        
        /// <summary>
        /// This container holds all four rows. Any setter given a nonzero value enables it, and
        /// Hide disables it again.
        /// </summary>
        [SerializeField] private RectTransform pointsRange;
        [Space(10)]
        [SerializeField] private RectTransform featureRect;
        [SerializeField] private TextMeshProUGUI pointsRangeFeatureText;
        [SerializeField] private Image featureImage;
        [Space(10)]
        [SerializeField] private RectTransform blockerRect;
        [SerializeField] private TextMeshProUGUI pointsRangeBlockerText;
        [SerializeField] private Image blockerImage;
        [Space(10)]
        [SerializeField] private RectTransform buildingRect;
        [SerializeField] private TextMeshProUGUI pointsRangeBuildingText;
        [SerializeField] private Image buildingImage;
        [SerializeField] private Image buildingBackground;
        [Space(10)]
        [SerializeField] private RectTransform mergedBuildingRect;
        [SerializeField] private TextMeshProUGUI pointsRangeMergedBuildingText;
        [SerializeField] private Image mergedBuildingImage;
        [SerializeField] private Image mergedBuildingBackground;

        [Header("Animations")]
        [SerializeField] private DoTweenAnimationTrigger animationTrigger;
        
        /// <summary>
        /// Only ever cleared in the code shown, by PlayAnimations and HidePooledObject, and never
        /// read here.
        /// </summary>
        public HexCell buildingHexCell;

        /// <summary>
        /// These values are written only when a setter gets a nonzero value, so passing zero hides
        /// a row without clearing what it stored. Hide resets all four to zero.
        /// </summary>
        public int rangeFeaturePoints { get; private set; }
        public int rangeBlockerPoints { get; private set; }
        public int rangeBuildingPoints { get; private set; }
        public int rangeMergedBuildingPoints { get; private set; }
        /// <summary>
        /// The sum of the four parts. For example, feature 2 and blocker -3 give -1.
        /// </summary>
        public int RangePoints => rangeFeaturePoints + rangeBlockerPoints + rangeBuildingPoints + rangeMergedBuildingPoints;
        /// <summary>
        /// True when any part is nonzero, even if the parts cancel out. For example, 2 and -2 sum
        /// to 0, but this is still true.
        /// </summary>
        public bool HasRangePoints => rangeFeaturePoints != 0 || rangeBlockerPoints != 0 || rangeBuildingPoints != 0 || rangeMergedBuildingPoints != 0; 

        /// <summary>
        /// Holds the last cell after hexCell is set to null, so UpdatePosition can keep placing the
        /// label while it animates out.
        /// </summary>
        private HexCell prevHexCell = null;
        public HexCell hexCell
        {
            get => _hexCell;
            // Setting null copies the current cell into prevHexCell first. A second null
            // assignment therefore overwrites it with null, and setting a real cell clears it.
            set
            {
                if (value == null)
                    prevHexCell = hexCell;
                else
                    prevHexCell = null;
                _hexCell = value;
            }
        }
        
        public override HexCell GetHexCell()
        {
            return hexCell;
        }

        public override void SetHexCell(HexCell hexCell)
        {
            this.hexCell = hexCell;
        }

        /// <summary>
        /// After the base activation runs, a deactivation request with isActive still true sends
        /// the element through HidePooledObject, which disables its GameObject and resets its
        /// values.
        /// </summary>
        public override void ActivateContent(bool activate = true, System.Action callback = null, bool tryUseHook = true)
        {
            base.ActivateContent(activate, callback, tryUseHook);

            if (isActive && !activate)
            {
                HidePooledObject();
            }
        }
        
        /// <summary>
        /// Works like the base positioning but also accepts prevHexCell, so a label whose cell was
        /// just cleared does not freeze or jump. It reads Camera.main directly, because the base
        /// class's cached camera is private.
        /// </summary>
        public override void UpdatePosition()
        {
            if (rectTransform != null
                && gameMenu != null)
            {
                if (hexCell != null
                    || prevHexCell != null)
                {
                    // The live cell wins over the remembered one, and a custom position set
                    // through SetCustomPosition overrides both.
                    Vector3 position = hexCell != null ? hexCell.WorldPosition : prevHexCell.WorldPosition;

                    if (customPosition.HasValue)
                        position = customPosition.Value;

                    var pos = (Vector2)Camera.main.WorldToScreenPoint(position);
                    var scale = gameMenu.scaleFactor;
                    var newPos = new Vector2(pos.x / scale, pos.y / scale);
                    rectTransform.anchoredPosition = newPos;
                }
            }
        }

        /// <summary>
        /// Zero only hides the building row. A nonzero value is stored, and if a type is given, the
        /// icon and background are updated before the row and label are shown.
        /// </summary>
        public void SetBuildingRangePoints(int buildingPoints, BuildingType buildingType = BuildingType.None)
        {
            if (buildingPoints != 0)
            {
                rangeBuildingPoints = buildingPoints;

                if (buildingType != BuildingType.None)
                {
                    var building = Configurations._configs.buildings.GetBuildingByType(buildingType);
                    buildingImage.sprite = building.Image;

                    // The background takes the color of the deck named by the building's
                    // MainBuildingInDeck. If no such deck exists, it uses the extra-card custom
                    // color when that is enabled; otherwise it keeps whatever color it already
                    // had.
                    var deck = Configurations._configs.decks.GetDeckByType(building.MainBuildingInDeck);

                    if (deck is not null)
                    {
                        buildingBackground.color = deck.Color;
                    }
                    else
                    {
                        var buildingExtra = Configurations._configs.extraCards.GetBuildingExtraByType(building.BuildingType);

                        if (buildingExtra is not null && buildingExtra.UseCustomColor)
                            buildingBackground.color = buildingExtra.CustomColor;
                    }
                }

                SetPoints(pointsRangeBuildingText, buildingPoints);
                
                // The container and row are enabled before the parent's layout is rebuilt, so the
                // rebuild sees the new row as active. ActivateContent runs last, once the content
                // is in place.
                pointsRange.gameObject.SetActive(true);
                buildingRect.gameObject.SetActive(true);
                buildingRect.parent.GetComponent<RectTransform>().ForceRebuildLayout();
                ActivateContent();
            }
            else
            {
                buildingRect.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Follows the same flow as the building setter, but the background always takes the merged
        /// buildings' default color instead of a deck color.
        /// </summary>
        public void SetMergedBuildingRangePoints(int mergedBuildingPoints, MergedBuildingType mergedBuildingType = MergedBuildingType.None)
        {
            if (mergedBuildingPoints != 0)
            {
                rangeMergedBuildingPoints = mergedBuildingPoints;

                if (mergedBuildingType != MergedBuildingType.None)
                {
                    var mergedBuilding = Configurations._configs.mergedBuildings.GetMergedBuildingByType(mergedBuildingType);
                    mergedBuildingImage.sprite = mergedBuilding.Image;
                    mergedBuildingBackground.color = Configurations._configs.mergedBuildings.DefaultColor;
                }

                SetPoints(pointsRangeMergedBuildingText, mergedBuildingPoints);
                
                pointsRange.gameObject.SetActive(true);
                mergedBuildingRect.gameObject.SetActive(true);
                mergedBuildingRect.parent.GetComponent<RectTransform>().ForceRebuildLayout();
                ActivateContent();
            }
            else
            {
                mergedBuildingRect.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Follows the same flow for the terrain feature row. Only the icon comes from the map
        /// feature config; there is no background color.
        /// </summary>
        public void SetFeatureRangePoints(int featurePoints, HexCellFeature featureType = HexCellFeature.None)
        {
            if (featurePoints != 0)
            {
                rangeFeaturePoints = featurePoints;

                if (featureType != HexCellFeature.None)
                {
                    var feature = Configurations._configs.mapFeatures.GetMapFeatureByType(featureType);
                    featureImage.sprite = feature.Image;
                }

                SetPoints(pointsRangeFeatureText, featurePoints);
                
                pointsRange.gameObject.SetActive(true);
                featureRect.gameObject.SetActive(true);
                featureRect.parent.GetComponent<RectTransform>().ForceRebuildLayout();
                ActivateContent();
            }
            else
            {
                featureRect.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The blocker row looks up its icon in the same map feature config as the feature row,
        /// using a HexCellFeature value.
        /// </summary>
        public void SetBlockerRangePoints(int blockerPoints, HexCellFeature blockerType = HexCellFeature.None)
        {
            if (blockerPoints != 0)
            {
                rangeBlockerPoints = blockerPoints;

                if (blockerType != HexCellFeature.None)
                {
                    var feature = Configurations._configs.mapFeatures.GetMapFeatureByType(blockerType);
                    blockerImage.sprite = feature.Image;
                }

                SetPoints(pointsRangeBlockerText, blockerPoints);
                
                pointsRange.gameObject.SetActive(true);
                blockerRect.gameObject.SetActive(true);
                blockerRect.parent.GetComponent<RectTransform>().ForceRebuildLayout();
                ActivateContent();
            }
            else
            {
                blockerRect.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Writes the value with its plain sign, so -3 shows as "-3" in colorNeg and 5 shows as "5"
        /// in colorPos with no plus sign. The setters never pass zero, but if they did it would
        /// show "0" in white.
        /// </summary>
        private void SetPoints(TextMeshProUGUI textElem, int points)
        {
            string pointsText = points.ToString();
            Color color = Color.white;

            if (points > 0)
            {
                pointsText = points.ToString();
                color = colorPos;
            }
            else if (points < 0)
            {
                pointsText = points.ToString();
                color = colorNeg;
            }

            textElem.text = pointsText;
            textElem.color = color;
        }

        /// <summary>
        /// Clearing hexCell moves the current cell into prevHexCell, so the label keeps its screen
        /// position while the tweens restart from the beginning.
        /// </summary>
        public void PlayAnimations()
        {
            buildingHexCell = null;
            hexCell = null;
            ActivateContent();
            animationTrigger.TriggerAnimations(DoTweenAction.Restart);
        }
        
        /// <summary>
        /// Clears the custom position along with the values so a reused instance follows its next
        /// cell rather than a stale override.
        /// </summary>
        protected override void Hide()
        {
            rangeFeaturePoints = 0;
            rangeBlockerPoints = 0;
            rangeBuildingPoints = 0;
            rangeMergedBuildingPoints = 0;
            pointsRange.gameObject.SetActive(false);
            customPosition = null;
        }
        
        /// <summary>
        /// Runs the clearing before Hide, and runs it after the label has already been cleared by
        /// PlayAnimations. In that case the second null assignment wipes prevHexCell, and
        /// positioning stops.
        /// </summary>
        public override void HidePooledObject()
        {
            hexCell = null;
            buildingHexCell = null;
            gameObject.SetActive(false);
            Hide();
        }
    }
}
