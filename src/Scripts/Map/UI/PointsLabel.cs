/*
 * PointsLabel is a pooled in-world label that shows the points for one hex cell in one of two
 * modes. In total mode it shows a total, optionally colored by quality against a budget, plus an
 * optional biome row. In range mode it shows one row each for building, merged building, feature
 * and blocker contributions. SetTotalPoints enters total mode, and the range setters enter range
 * mode; each mode clears the other mode's stored values and hides its container. Assigning hexCell
 * links the cell back to this label, and HidePooledObject breaks that link before deactivating and
 * resetting through Hide. PrepareRangeLabelAnimation copies the stored range values and types onto
 * an animated label taken from the game's pool.
 */
using MyBox;
using System.Collections.Generic;
using System.Linq;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Map;
using TerraScape.UI;
using TerraScape.Utilities;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace TerraScape.UI
{
    public class PointsLabel : PooledUiElement
    {
        /// <summary>
        /// Container for total mode; it is switched off by every range setter and by Hide.
        /// </summary>
        [SerializeField] private RectTransform pointsTotal = default;
        [SerializeField] private TMPro.TextMeshProUGUI pointsTotalText = default;
        /// <summary>
        /// Container for range mode as a whole; each row inside it is toggled separately.
        /// </summary>
        [SerializeField] private RectTransform pointsRange = default;
        /// <summary>
        /// Tinted only when useColorsForTotalPointsFrame is set; it gets the same color chosen for
        /// the total text.
        /// </summary>
        [SerializeField] private Image totalPointsFrame = default;

        [Space(10)]
        [SerializeField] private RectTransform biomeRect = default;
        [SerializeField] private TMPro.TextMeshProUGUI pointsBiomeText = default;
        [SerializeField] private Image biomeImage = default;

        [Space(10)]
        [SerializeField] private RectTransform featureRect = default;
        [SerializeField] private TMPro.TextMeshProUGUI pointsRangeFeatureText = default;
        [SerializeField] private Image featureImage = default;

        [Space(10)]
        [SerializeField] private RectTransform blockerRect = default;
        [SerializeField] private TMPro.TextMeshProUGUI pointsRangeBlockerText = default;
        [SerializeField] private Image blockerImage = default;

        [Space(10)]
        [SerializeField] private RectTransform buildingRect = default;
        [SerializeField] private TMPro.TextMeshProUGUI pointsRangeBuildingText = default;
        [SerializeField] private Image buildingImage = default;
        /// <summary>
        /// Tinted with the color of the deck named by the building's MainBuildingInDeck.
        /// </summary>
        [SerializeField] private Image buildingBackground = default;

        [Space(10)]
        [SerializeField] private RectTransform mergedBuildingRect = default;
        [SerializeField] private TMPro.TextMeshProUGUI pointsRangeMergedBuildingText = default;
        [SerializeField] private Image mergedBuildingImage = default;
        /// <summary>
        /// Tinted with the merged-building config's DefaultColor rather than a deck color.
        /// </summary>
        [SerializeField] private Image mergedBuildingBackground = default;

        [Header("Colors")]
        [SerializeField, FormerlySerializedAs("colorPos")] private Color colorRangePositive = Color.green;
        [SerializeField, FormerlySerializedAs("colorNeg")] private Color colorRangeNegative = Color.red;
        /// <summary>
        /// Used for negative totals, and only when useColorsForTotalPoints is on.
        /// </summary>
        [SerializeField] private Color colorTotalNegative = Color.red;
        /// <summary>
        /// Starting color for the total text and frame; a quality match replaces it.
        /// </summary>
        [SerializeField] private Color colorTotalPointsAndFrameDefault = Color.yellow;
        [SerializeField] private bool useColorsForTotalPoints;
        [SerializeField] private bool useColorsForTotalPointsFrame;
        /// <summary>
        /// Looked up by the PointsQuality that the buildings config derives from points and budget.
        /// The first entry with a matching quality supplies the color.
        /// </summary>
        [SerializeField] private List<QualityColors> qualityColors = new List<QualityColors>();

        /// <summary>
        /// The setter also sets the cell's pointsLabel back to this label. Assigning null does not
        /// clear the old cell's link, which is why HidePooledObject clears hexCell.pointsLabel
        /// itself first.
        /// </summary>
        public HexCell hexCell
        {
            get => _hexCell;
            set
            {
                _hexCell = value;
                if(_hexCell != null)
                {
                    _hexCell.pointsLabel = this;
                }
            }
        }

        public override HexCell GetHexCell()
        {
            return hexCell;
        }

        /// <summary>
        /// Goes through the property so that the back-link on the cell is set.
        /// </summary>
        public override void SetHexCell(HexCell hexCell)
        {
            this.hexCell = hexCell;
        }

        /// <summary>
        /// Cached values of what is displayed; RangePoints, HasRangePoints and
        /// PrepareRangeLabelAnimation read them.
        /// </summary>
        public int totalPoints { get; private set; } = 0;
        public int biomePoints { get; private set; } = 0;
        public int basePoints { get; private set; } = 0;
        public int rangeFeaturePoints { get; private set; } = 0;
        public int rangeBlockerPoints { get; private set; } = 0;
        public int rangeBuildingPoints { get; private set; } = 0;
        public int rangeMergedBuildingPoints { get; private set; } = 0;
        /// <summary>
        /// Set only by SetTotalPoints. SetTotalPointsText reads it to pick a quality color.
        /// </summary>
        public int currentPointsBudget { get; private set; } = 0;
        public BuildingType buildingType { get; private set; }
        public MergedBuildingType mergedBuildingType { get; private set; }
        public HexCellFeature featureType { get; private set; }
        public HexCellFeature blockerType { get; private set; }

        /// <summary>
        /// Sum of the four range kinds, e.g. building 3 and feature -1 give 2.
        /// </summary>
        public int RangePoints => rangeFeaturePoints + rangeBlockerPoints + rangeBuildingPoints + rangeMergedBuildingPoints;
        /// <summary>
        /// Tests each kind for nonzero rather than testing the sum, so building +2 with blocker -2
        /// still counts as having range points.
        /// </summary>
        public bool HasRangePoints => rangeFeaturePoints != 0 || rangeBlockerPoints != 0 || rangeBuildingPoints != 0 || rangeMergedBuildingPoints != 0;

        /// <summary>
        /// Deactivation also returns the label to the pool through HidePooledObject, which unlinks
        /// the cell and resets the state.
        /// </summary>
        public override void ActivateContent(bool activate = true, System.Action callback = null, bool tryUseHook = true)
        {
            base.ActivateContent(activate, callback, tryUseHook);
            if (activate == false)
            {
                HidePooledObject();
            }
        }

        /// <summary>
        /// Enters total mode. Activation runs first, and the range values are zeroed so a later
        /// PrepareRangeLabelAnimation finds none.
        /// </summary>
        public void SetTotalPoints(int points, HexCellBiome biomeType, int biomePoints = 0, int buildingBasePoints = 0, int buildingPointsBudget = 0)
        {
            ActivateContent(true, null, true);

            this.totalPoints = points;
            this.biomePoints = biomePoints;
            this.basePoints = buildingBasePoints;

            this.rangeFeaturePoints = 0;
            this.rangeBlockerPoints = 0;
            this.rangeBuildingPoints = 0;
            this.rangeMergedBuildingPoints = 0;
            // Must be stored before SetTotalPointsText runs, because the quality color is computed
            // from currentPointsBudget.
            this.currentPointsBudget = buildingPointsBudget;

            // Only the range container is hidden; the rows inside it keep their active state for
            // the next range call.
            pointsRange.gameObject.SetActive(false);
            SetTotalPointsText(points);
            // SetBiomePoints hides the biome row when biomePoints is 0.
            SetBiomePoints(biomePoints, biomeType);

            pointsTotal.gameObject.SetActive(true);
        }

        /// <summary>
        /// Sets building, feature and blocker rows in one call and leaves the merged-building row
        /// and value untouched. If all three are 0, nothing inside the if runs: the range values
        /// and rows keep their previous state, and only total mode is cleared.
        /// </summary>
        public void SetPoints(int buildingPoints, BuildingType buildingType, int featurePoints, HexCellFeature featureType, int blockerPoints, HexCellFeature blockerType)
        {
            totalPoints = 0;
            biomePoints = 0;
            this.basePoints = 0;

            biomeRect.gameObject.SetActive(false);
            pointsTotal.gameObject.SetActive(false);

            if(buildingPoints != 0 || featurePoints != 0 || blockerPoints != 0)
            {
                rangeBuildingPoints = buildingPoints;
                this.buildingType = buildingType;
                // With a None type the previous sprite and background stay in place; only the
                // number and the visibility change.
                if (buildingType != BuildingType.None)
                {
                    Building building = Configurations._configs.buildings.GetBuildingByType(buildingType);
                    Deck deck = Configurations._configs.decks.GetDeckByType(building.MainBuildingInDeck);
                    buildingImage.sprite = building.Image;
                    buildingBackground.color = deck.Color;
                }
                SetRangePointsText(pointsRangeBuildingText, buildingPoints);
                // Each row is toggled only when its current state differs from "points are
                // nonzero", so a row with 0 points is hidden.
                if (buildingRect.gameObject.activeInHierarchy != (buildingPoints != 0))
                {
                    buildingRect.gameObject.SetActive(buildingPoints != 0);
                }

                rangeFeaturePoints = featurePoints;
                this.featureType = featureType;
                if (featureType != HexCellFeature.None)
                {
                    MapFeature mapFeature = Configurations._configs.mapFeatures.GetMapFeatureByType(featureType);
                    featureImage.sprite = mapFeature.Image;
                }
                SetRangePointsText(pointsRangeFeatureText, featurePoints);
                if (featureRect.gameObject.activeInHierarchy != (featurePoints != 0))
                {
                    featureRect.gameObject.SetActive(featurePoints != 0);
                }

                rangeBlockerPoints = blockerPoints;
                this.blockerType = blockerType;
                if (blockerType != HexCellFeature.None)
                {
                    MapFeature mapBlocker = Configurations._configs.mapFeatures.GetMapFeatureByType(blockerType);
                    blockerImage.sprite = mapBlocker.Image;
                }
                SetRangePointsText(pointsRangeBlockerText, blockerPoints);
                if (blockerRect.gameObject.activeInHierarchy != (blockerPoints != 0))
                {
                    blockerRect.gameObject.SetActive(blockerPoints != 0);
                }


                if (!pointsRange.gameObject.activeInHierarchy)
                {
                    pointsRange.gameObject.SetActive(true);
                }
            }

            // Activation follows the content update. The layouts are then rebuilt only for rows
            // that now show a number, so their parents resize to the new text.
            ActivateContent(true, null, true);

            if (buildingPoints != 0)
            {
                Helper.ForceRebuildLayout(buildingRect.parent.GetComponent<RectTransform>());
            }
            if (blockerPoints != 0)
            {
                Helper.ForceRebuildLayout(blockerRect.parent.GetComponent<RectTransform>());
            }
            if (featurePoints != 0)
            {
                Helper.ForceRebuildLayout(featureRect.parent.GetComponent<RectTransform>());
            }
        }

        /// <summary>
        /// Shows only the building row and returns at once on 0, leaving the label untouched. It
        /// hides no other rows, so calls for different kinds build up several rows on one label.
        /// </summary>
        public void SetBuildingRangePoints(int buildingPoints,
            BuildingType buildingType = BuildingType.None)
        {
            if (buildingPoints == 0)
            {
                return;
            }
            totalPoints = 0;
            biomePoints = 0;
            this.basePoints = 0;

            biomeRect.gameObject.SetActive(false);
            pointsTotal.gameObject.SetActive(false);

            rangeBuildingPoints = buildingPoints;
            this.buildingType = buildingType;
            if (buildingType != BuildingType.None)
            {
                Building building = Configurations._configs.buildings.GetBuildingByType(buildingType);
                // The deck for the background color is found through the building's
                // MainBuildingInDeck, not through buildingType itself.
                Deck deck = Configurations._configs.decks.GetDeckByType(building.MainBuildingInDeck);
                buildingImage.sprite = building.Image;
                buildingBackground.color = deck.Color;
            }
            SetRangePointsText(pointsRangeBuildingText, buildingPoints);

            pointsRange.gameObject.SetActive(true);
            buildingRect.gameObject.SetActive(true);
            // The parent layout is rebuilt so that the newly activated row and its text are
            // measured before showing.
            Helper.ForceRebuildLayout(buildingRect.parent.GetComponent<RectTransform>());
            ActivateContent(true, null, true);
        }

        /// <summary>
        /// Same pattern as SetBuildingRangePoints for the feature row: 0 returns early, and other
        /// rows keep their state.
        /// </summary>
        public void SetFeatureRangePoints(int featurePoints,
            HexCellFeature featureType = HexCellFeature.None)
        {
            if (featurePoints == 0)
            {
                return;
            }
            totalPoints = 0;
            biomePoints = 0;
            this.basePoints = 0;

            biomeRect.gameObject.SetActive(false);
            pointsTotal.gameObject.SetActive(false);

            rangeFeaturePoints = featurePoints;
            this.featureType = featureType;
            if (featureType != HexCellFeature.None)
            {
                MapFeature mapFeature = Configurations._configs.mapFeatures.GetMapFeatureByType(featureType);
                featureImage.sprite = mapFeature.Image;
            }
            SetRangePointsText(pointsRangeFeatureText, featurePoints);

            pointsRange.gameObject.SetActive(true);
            featureRect.gameObject.SetActive(true);
            Helper.ForceRebuildLayout(featureRect.parent.GetComponent<RectTransform>());
            ActivateContent(true, null, true);
        }

        /// <summary>
        /// Same pattern for the blocker row. Blockers are looked up in the same mapFeatures config
        /// as features.
        /// </summary>
        public void SetBlockerRangePoints(int blockerPoints,
            HexCellFeature blockerType = HexCellFeature.None)
        {
            if (blockerPoints == 0)
            {
                return;
            }
            totalPoints = 0;
            biomePoints = 0;
            this.basePoints = 0;

            biomeRect.gameObject.SetActive(false);
            pointsTotal.gameObject.SetActive(false);

            rangeBlockerPoints = blockerPoints;
            this.blockerType = blockerType;
            if (blockerType != HexCellFeature.None)
            {
                MapFeature mapBlocker = Configurations._configs.mapFeatures.GetMapFeatureByType(blockerType);
                blockerImage.sprite = mapBlocker.Image;
            }
            SetRangePointsText(pointsRangeBlockerText, blockerPoints);

            pointsRange.gameObject.SetActive(true);
            blockerRect.gameObject.SetActive(true);
            Helper.ForceRebuildLayout(blockerRect.parent.GetComponent<RectTransform>());
            ActivateContent(true, null, true);
        }

        /// <summary>
        /// Same pattern for the merged-building row. It is the only range kind that SetPoints and
        /// SetBiomePoints never touch.
        /// </summary>
        public void SetMergedBuildingRangePoints(int mergedBuildingPoints,
            MergedBuildingType mergedBuildingType = MergedBuildingType.None)
        {
            if (mergedBuildingPoints == 0)
            {
                return;
            }
            totalPoints = 0;
            biomePoints = 0;
            this.basePoints = 0;

            biomeRect.gameObject.SetActive(false);
            pointsTotal.gameObject.SetActive(false);

            rangeMergedBuildingPoints = mergedBuildingPoints;
            this.mergedBuildingType = mergedBuildingType;
            if (mergedBuildingType != MergedBuildingType.None)
            {
                MergedBuilding mergedBuilding = Configurations._configs.mergedBuildings.GetMergedBuildingByType(mergedBuildingType);
                mergedBuildingImage.sprite = mergedBuilding.Image;
                mergedBuildingBackground.color = Configurations._configs.mergedBuildings.DefaultColor;
            }
            SetRangePointsText(pointsRangeMergedBuildingText, mergedBuildingPoints);

            pointsRange.gameObject.SetActive(true);
            mergedBuildingRect.gameObject.SetActive(true);
            Helper.ForceRebuildLayout(mergedBuildingRect.parent.GetComponent<RectTransform>());
            ActivateContent(true, null, true);
        }

        /// <summary>
        /// White for 0, colorRangePositive above 0, colorRangeNegative below, e.g. 3 is drawn in
        /// the positive color and -2 in the negative one.
        /// </summary>
        private void SetRangePointsText(TMPro.TextMeshProUGUI textElem, int points)
        {
            Color textColor = Color.white;
            if (points > 0)
            {
                textColor = colorRangePositive;

            }
            else if (points < 0)
            {
                textColor = colorRangeNegative;
            }
            SetPointsText(textElem, points, textColor);
        }

        /// <summary>
        /// With useColorsForTotalPoints on, a nonnegative total with a positive budget takes its
        /// quality color. A negative total takes colorTotalNegative. A nonnegative total with
        /// budget 0 keeps the default. With the option off, only the text is set and its color is
        /// left alone.
        /// </summary>
        private void SetTotalPointsText(int points)
        {
            Color textColor = colorTotalPointsAndFrameDefault;
            if (useColorsForTotalPoints)
            {
                if (points >= 0 && currentPointsBudget > 0)
                {
                    // Quality is derived from the total together with the budget, e.g. the same 5
                    // points can rank differently against budgets of 5 and 20.
                    PointsQuality quality = Configurations._configs.buildings.GetPointsQuality(points, currentPointsBudget);
                    QualityColors? qualityColor = qualityColors.FirstOrDefault(color => color.quality == quality);
                    if (qualityColor.HasValue)
                    {
                        textColor = qualityColor.Value.color;
                    }

                }
                else if (points < 0)
                {
                    textColor = colorTotalNegative;
                }

                SetPointsText(pointsTotalText, points, textColor);
            }
            else
            {
                pointsTotalText.text = points.ToString();
            }

            // The frame takes textColor even when text coloring is off, so in that case it gets
            // colorTotalPointsAndFrameDefault.
            if (useColorsForTotalPointsFrame)
            {
                totalPointsFrame.color = textColor;
            }
        }

        private void SetPointsText(TMPro.TextMeshProUGUI textElem, int points, Color textColor)
        {
            textElem.text = points.ToString();
            textElem.color = textColor;
        }

        /// <summary>
        /// A nonzero value shows and activates the biome row and zeroes the building, feature and
        /// blocker range values, but not the merged-building value. A value of 0 only hides the row
        /// and changes no stored values.
        /// </summary>
        public void SetBiomePoints(int points, HexCellBiome biomeType)
        {
            if(points != 0)
            {
                // The sprite is looked up only for nonzero points, so biomeType is not read when
                // the row is hidden.
                MapBiome mapBiome = Configurations._configs.mapBiomes.GetBiomeByType(biomeType);
                biomeImage.sprite = mapBiome.Image;

                biomeRect.gameObject.SetActive(true);
                ActivateContent(true, null, true);

                rangeFeaturePoints = 0;
                rangeBlockerPoints = 0;
                rangeBuildingPoints = 0;

                string stringPoints = points.ToString();
                Color textColor = Color.white;

                if (points > 0)
                {
                    stringPoints = points.ToString();
                    textColor = colorRangePositive;
                }
                else if (points < 0)
                {
                    stringPoints = points.ToString();
                    textColor = colorRangeNegative;
                }

                pointsBiomeText.text = stringPoints;
                pointsBiomeText.color = textColor;
            }
            else
            {
                biomeRect.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Does nothing unless some range kind is nonzero. It fetches an animated label for cell
        /// and buildingCell from the game's in-world pool and passes all four kinds, including
        /// those with 0 points, with their stored types. It also copies customPosition so the
        /// animated label starts where this label is.
        /// </summary>
        public void PrepareRangeLabelAnimation(HexCell cell, HexCell buildingCell)
        {
            if (HasRangePoints)
            {
                PointsRangeLabelAnimated pointsRangeLabel = Game.currentGame.gameMenu.inWorldUiPoolingSystem.GetPooledPointsRangeLabelAnimated(cell, buildingCell);

                pointsRangeLabel.SetBuildingRangePoints(rangeBuildingPoints, buildingType);
                pointsRangeLabel.SetMergedBuildingRangePoints(rangeMergedBuildingPoints, mergedBuildingType);
                pointsRangeLabel.SetFeatureRangePoints(rangeFeaturePoints, featureType);
                pointsRangeLabel.SetBlockerRangePoints(rangeBlockerPoints, blockerType);
                pointsRangeLabel.SetCustomPosition(customPosition);
            }
        }

        /// <summary>
        /// Hides total mode, range mode and every range row, and zeroes all shown values and
        /// customPosition. Types, sprites and currentPointsBudget are left as they are, and the
        /// next setter overwrites what it shows.
        /// </summary>
        protected override void Hide()
        {
            pointsTotal.gameObject.SetActive(false);
            pointsRange.gameObject.SetActive(false);
            featureRect.gameObject.SetActive(false);
            blockerRect.gameObject.SetActive(false);
            buildingRect.gameObject.SetActive(false);
            mergedBuildingRect.gameObject.SetActive(false);

            this.totalPoints = 0;
            this.biomePoints = 0;
            this.basePoints = 0;

            this.rangeFeaturePoints = 0;
            this.rangeBlockerPoints = 0;
            this.rangeBuildingPoints = 0;
            this.rangeMergedBuildingPoints = 0;

            customPosition = default;
        }

        /// <summary>
        /// The cell link is cleared first so the cell no longer points at a pooled label. The reset
        /// runs only when the object was active, so repeated calls after the first skip Hide.
        /// </summary>
        public override void HidePooledObject()
        {
            if(hexCell != null)
            {
                hexCell.pointsLabel = null;
                hexCell = null;
            }
            if (gameObject.activeSelf)
            {
                gameObject.SetActive(false);
                Hide();
            }

        }

        /// <summary>
        /// Serializable so that the qualityColors list can be edited in the inspector as quality
        /// and color pairs.
        /// </summary>
        [System.Serializable]
        private struct QualityColors
        {
            public PointsQuality quality;
            public Color color;
        }
    }
}
