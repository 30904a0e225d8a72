/*
 * Shows a "+N" points label for one recycling category on the end-of-game screen, and restarts its
 * DOTween animations.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.UI
{
    public class EOGRecyclingCategory : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI pointsText = null;
        [SerializeField]
        private DOTweenAnimation[] countChangedAnimations = null;
        [SerializeField]
        private DOTweenAnimation[] countingFinishedAnimations = null;

        /// <summary>
        /// Starts at 0, so calling SetPoints(0) on a new instance leaves the text and the
        /// animations untouched.
        /// </summary>
        private int points = 0;

        public void SetPoints(int points)
        {
            // The label only updates and the change animations only replay when the value differs
            // from the last one shown.
            if (points != this.points)
            {
                this.points = points;
                pointsText.text = $"+{this.points}";

                for (int i = 0; i < countChangedAnimations.Length; i++)
                {
                    countChangedAnimations[i].DORestart();
                }
            }
        }
        
        /// <summary>
        /// Restarts every finishing animation, whatever the current value is.
        /// </summary>
        public void PlayCountingFinishedAnimations()
        {
            for (int i = 0; i < countingFinishedAnimations.Length; i++)
            {
                countingFinishedAnimations[i].DORestart();
            }
        }
    }
}
