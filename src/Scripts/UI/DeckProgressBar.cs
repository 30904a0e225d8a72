/*
 * Progress bar that fills an Image according to how far the points have moved from a previous
 * target toward the current one. SetPoints must be called first to store the thresholds, because
 * GetTargetProgressFromPoints reads them.
 */
using TerraScape.Configs;
using TerraScape.Gameplay;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.UI
{
    public class DeckProgressBar : ProgressBar
    {
        [SerializeField]
        private Image deckProgressFillImage = null;

        private int currentDeckPoints = 0;
        private int targetDeckPoints = 0;
        private int prevTargetDeckPoints = 0;

        /// <summary>
        /// The thresholds are absolute point totals, not differences; the span is worked out later
        /// from them.
        /// </summary>
        public void SetPoints(int currentDeckPoints, int targetDeckPoints, int previousTargetDeckPoints)
        {
            this.currentDeckPoints = currentDeckPoints;
            this.targetDeckPoints = targetDeckPoints;
            this.prevTargetDeckPoints = previousTargetDeckPoints;
        }

        public override void SetFillValue(float progress)
        {
            // Points below the previous threshold give a negative ratio, which this clamp turns
            // into an empty bar.
            progress = Mathf.Clamp(progress, 0f, 1f);
            deckProgressFillImage.fillAmount = progress;
        }

        public override float GetFillValue()
        {
            return deckProgressFillImage.fillAmount;
        }

        protected override void OnScoreChanged(int points, System.Action<int, int, int> callback)
        {
            callback?.Invoke(points, countingPoints, targetDeckPoints);
        }

        public override float GetTargetProgressFromPoints(int points)
        {
            int countingPoints = points - prevTargetDeckPoints;
            int targetDeckPoints = this.targetDeckPoints - prevTargetDeckPoints;

            // Example: previous 100, target 300, points 250 gives 150 / 200 = 0.75; at points 400,
            // Min caps the count at 200, so the result is 1.
            return (float)Mathf.Min(countingPoints, targetDeckPoints) / (float)targetDeckPoints;
        }
    }
}
