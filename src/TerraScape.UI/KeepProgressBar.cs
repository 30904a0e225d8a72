/*
 * Turns a point total into progress within the local player's current keep upgrade step. The step
 * runs from the point threshold of the current step's player level to that of the next step's
 * level, both scaled by the game-speed multiplier. Both overrides recompute these thresholds on
 * every call. A separate preview slider is set directly.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using TerraScape.Gameplay;
using MyBox;

namespace TerraScape.UI
{
    public class KeepProgressBar : ProgressBar
    {
        [SerializeField]
        private Slider previewSlider;

        /// <summary>
        /// Passes the value straight to SetPreviewFillValue.
        /// </summary>
        public void SetPreviewValue(float progress)
        {
            SetPreviewFillValue(progress);
        }

        public void SetPreviewFillValue(float progress)
        {
            previewSlider.value = progress;
        }

        protected override void OnScoreChanged(int points, Action<int, int, int> callback)
        {
            int keepLevelStartPoints = GameHelper.GetDeckThreshholdForLevel(Game.currentGame.localPlayer.GetCurrentKeepUpgradeStep().playerLevel, GameData.loadedData.gameSpeedPointsMultiplier);
            int keepLevelEndPoints = GameHelper.GetDeckThreshholdForLevel(Game.currentGame.localPlayer.GetNextKeepUpgradeStep().playerLevel, GameData.loadedData.gameSpeedPointsMultiplier);

            // Example: with thresholds 100 and 250 and 160 points, the callback receives (160, 60,
            // 150).
            int pointsInLevel = points - keepLevelStartPoints;
            int maxPointsInLevel = keepLevelEndPoints - keepLevelStartPoints;

            // When no callback is given, the computed values are discarded.
            if (callback != null)
            {
                callback.Invoke(points, pointsInLevel, maxPointsInLevel);
            }
        }

        public override float GetTargetProgressFromPoints(int points)
        {
            // A total of 1 or less returns 0 before any threshold lookup.
            if(points <= 1)
            {
                return 0;
            }

            int keepLevelStartPoints = GameHelper.GetDeckThreshholdForLevel(Game.currentGame.localPlayer.GetCurrentKeepUpgradeStep().playerLevel, GameData.loadedData.gameSpeedPointsMultiplier);
            int keepLevelEndPoints = GameHelper.GetDeckThreshholdForLevel(Game.currentGame.localPlayer.GetNextKeepUpgradeStep().playerLevel, GameData.loadedData.gameSpeedPointsMultiplier);

            float pointsInLevel = points - keepLevelStartPoints;
            float maxPointsInLevel = keepLevelEndPoints - keepLevelStartPoints;

            // If the next threshold is not above the current one, the span is zero or negative, so
            // 0 is returned instead of dividing.
            if(maxPointsInLevel <= 0)
            {
                return 0;
            }

            // The result is not clamped. With thresholds 100 and 250, 160 points gives 0.4, and
            // totals below 100 give a negative value.
            return pointsInLevel / maxPointsInLevel;
        }
    }
}
