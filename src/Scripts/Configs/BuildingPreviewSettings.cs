using System;
using UnityEngine;

namespace TerraScape.Configs
{
    [Serializable]
    public class BuildingPreviewSettings
    {
        public bool hidePreviewIfNotBuildable;
        public bool colorizePreview = true;
        public float previewPositioningLerpFactor = 0.5f;
        public MergedBuildingPointsPosition mergedBuildingPointsPosition;

        public Color colorPreviewBuildable = Color.green;
        public Color colorPreviewBuildableBiomePositive = Color.green;
        public Color colorPreviewBuildableBiomeNegative = Color.yellow;
        public Color colorPreviewNotBuildable = Color.red;
        public Color colorPreviewExtra = Color.cyan;
        public Color colorPreviewMarker = Color.white;

        public Color colorRange = Color.white;
        public Color colorRangeBuildingPositive = Color.green;
        public Color colorRangeBuildingPositiveHighlighted = Color.green;
        public Color colorRangeBuildingNeutral = Color.white;
        public Color colorRangeBuildingNegative = Color.red;
        public Color colorRangeMergedBuildingPositive = Color.green;
        public Color colorRangeMergedBuildingNeutral = Color.white;
        public Color colorRangeMergedBuildingNegative = Color.red;
        public Color colorRangeMapPositive = Color.green;
        public Color colorRangeMapPositiveHighlight = Color.green;
        public Color colorRangeMapNeutral = Color.white;
        public Color colorRangeMapNegative = Color.red;

        public Color colorOverlayBuildingPositive = Color.green;
        public Color colorOverlayBuildingPositiveHighlight = Color.green;
        public Color colorOverlayMergedBuilding = Color.cyan;
        public Color colorOverlayFeaturePositive = Color.green;
        public Color colorOverlayFeaturePositiveHighlight = Color.green;
        public Color colorOverlayBlockerPositive = Color.green;
        public Color colorOverlayBlockerPositiveHighlight = Color.green;
        public Color colorOverlayBiomePositive = Color.green;
        public Color colorOverlayBiomePositiveHighlight = Color.green;
        public Color colorOverlayNegative = Color.red;

        public Color uiPositivePreviewPointsColor = Color.green;
        public Color uiNegativePreviewPointsColor = Color.red;
        public Color uiDefaultTotalPointsColor = Color.white;
        public Color uiNegativeTotalPointsColor = Color.red;

        public GameObject InfluenceParticle;
        public float InfluenceAddedHeight = 0.5f;
        public float InfluenceDuration = 0.5f;
        public float InfluenceDelay = 0.1f;
        public AnimationCurve InfluenceDirLerpCurve;
        public AnimationCurve InflucenceTotalPointsSizeMultiplier;
        public Color InfluencePositiveColor = Color.green;
        public Color InfluenceNegativeColor = Color.red;
    }
}
