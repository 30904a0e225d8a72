/*
 * Progress bar for deck points that measures the score only within the span of the current level,
 * and also drives a separate preview slider. OnScoreChanged turns the absolute points into points
 * counted since the previous threshold and the size of the current span, then passes them to the
 * caller's callback.
 */
using TerraScape.Gameplay;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.UI
{
    public class DeckPointsProgressBar : ProgressBar
    {
        [SerializeField]
        private Slider previewSlider = null;

        public void SetPreviewValue(float progress)
        {
            SetPreviewFillValue(progress);
        }

        public void SetPreviewFillValue(float progress)
        {
            // Sets only the preview slider; the main fill is handled by the base ProgressBar.
            previewSlider.value = progress;
        }

        protected override void OnScoreChanged(int points, System.Action<int, int, int> callback)
        {
            int currentLevel = GameHelper.GetLevelFromPoints_WrongCalc(points, GameData.defaultGameSpeedPointsMultiplier);
            int deckThreshhold = GameHelper.GetDeckThreshholdForLevel(currentLevel, GameData.defaultGameSpeedPointsMultiplier);
            int prevDeckThreshhold = GameHelper.GetDeckThreshholdForLevel(currentLevel - 1, GameData.defaultGameSpeedPointsMultiplier);

            // Example: with the previous threshold at 100, the current one at 250 and points at
            // 180, countingPoints is 80 and targetDeckPoints is 150.
            int countingPoints = points - prevDeckThreshhold;
            int targetDeckPoints = deckThreshhold - prevDeckThreshhold;
            callback?.Invoke(points, countingPoints, targetDeckPoints);
        }

        public override float GetTargetProgressFromPoints(int points)
        {
            // The target progress comes from the shared helper, not from the spans computed in
            // OnScoreChanged.
            return GameHelper.CalculateHighestDeckProgress(points, GameData.defaultGameSpeedPointsMultiplier);
        }
    }
}
