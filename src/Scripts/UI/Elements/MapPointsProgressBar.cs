/*
 * Turns a point total into a fill fraction for the map points bar, and swaps its icons and tooltip
 * when the target tier changes. With relativeToTier set, progress runs from the threshold of the
 * tier already reached to the threshold of the next target tier, both computed at the default game
 * speed multiplier. Otherwise progress is points divided by the mode's target map points.
 */
using TerraScape.Configs;
using TerraScape.Gameplay;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.UI
{
    public class MapPointsProgressBar : ProgressBar
    {
        [Header("Map Points Icons")]
        [SerializeField] private Image fillImage1;
        [SerializeField] private Image fillImage2;
        [SerializeField] private Image foregroundImage;
        [SerializeField] private Image backgroundImage;

        [Header("Tiers")]
        [SerializeField] private bool relativeToTier;

        [Header("Tooltip")]
        [SerializeField] private TooltipTrigger tooltipTrigger;

        public override float GetTargetProgressFromPoints(int points)
        {
            // Without a positive target, the bar reports 0 and the tier branch is skipped as well.
            if (PointsManager.TargetMapPoints > 0)
            {
                if (relativeToTier)
                {   // Relative To Set MapTiers
                    MapTier currentMapTier = GameHelper.GetCurrentReachedTierFromPoints(points, GameData.defaultGameSpeedPointsMultiplier);
                    MapTier nextMapTier = GameHelper.GetCurrentTargetTierFromPoints(points, GameData.defaultGameSpeedPointsMultiplier);

                    int playerLevel_currentMapTier = GameHelper.GetDeckThreshholdForLevel(currentMapTier.playerLevel, GameData.defaultGameSpeedPointsMultiplier);
                    int playerLevel_nextGoalMapTier = GameHelper.GetDeckThreshholdForLevel(nextMapTier.playerLevel, GameData.defaultGameSpeedPointsMultiplier);
                    // Example: a reached-tier threshold of 200, a next threshold of 500 and 350
                    // points give (350-200)/(500-200) = 0.5. If both thresholds are equal, the
                    // float division yields infinity or NaN instead of throwing.
                    return (float)(points - playerLevel_currentMapTier) / (playerLevel_nextGoalMapTier - playerLevel_currentMapTier);
                }
                else
                {   // Relative To Game Mode
                    // Example: 300 points with a target of 1200 gives 0.25. Nothing here caps the
                    // result at 1.
                    return (float)points / PointsManager.TargetMapPoints;
                }
            }
            return 0;
        }

        public void SetFillImageColors(Color color1, Color color2)
        {
            // Colors are applied only when both fill images are assigned, so the pair never ends
            // up half updated.
            if (fillImage1 != null && fillImage2 != null)
            {
                fillImage1.color = color1;
                fillImage2.color = color2;
            }
        }

        /// <summary>
        /// The current tier is not read; only the target tier chooses the icons and the tooltip. A
        /// target missing from the tier config leaves both unchanged.
        /// </summary>
        public void OnTargetTierChanged(TierType current, TierType target)
        {
            var tier = Configurations._configs.tiers.GetTierByType(target);
            if (tier != null)
            {
                if (foregroundImage != null)
                {
                    foregroundImage.sprite = tier.Icon;
                }
                if (backgroundImage != null)
                {
                    backgroundImage.sprite = tier.BackgroundIcon;
                }
            }

            if(tooltipTrigger != null && tier != null)
            {
                tooltipTrigger.OverrideLocaId(tier.TierLoca);
            }
        }
    }
}
