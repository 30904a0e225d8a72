/*
 * Animates end-of-game recycling totals in three categories by counting each displayed value up by
 * one whenever PointsManager raises onMapPointsChanged. InitRecyclePointsAnimation resets the
 * counters, sets targets, subscribes and shows the panel; SetRecyclePoints either starts that,
 * retargets a running count or jumps straight to the final values. When a tick raises no counter,
 * OnFinishedCounting unsubscribes and plays the finish effects once.
 */
using MyBox;
using DG.Tweening;
using TerraScape.Gameplay;
using UnityEngine;

namespace TerraScape.UI
{
    public class EOGRecyclingPanel : Panel
    {
        [SerializeField] EOGRecyclingCategory cardPointsCategory = null;
        [SerializeField] EOGRecyclingCategory keepPointsCategory = null;
        [SerializeField] EOGRecyclingCategory drawPointsCategory = null;
        [Header("Animation & Effects")]
        [SerializeField] DOTweenAnimation[] appearAnimations = null;
        [SerializeField] DOTweenAnimation[] countingFinishedAnimations = null;
        [SerializeField] DOTweenAnimation[] countingFinishedBackwardsAnimations = null;
        [SerializeField] ParticleSystem countingParticles = null;

        /// <summary>
        /// Set by InitRecyclePointsAnimation so that later SetRecyclePoints calls only retarget
        /// instead of restarting from zero.
        /// </summary>
        bool animationInitialized = false;
        bool finishedCounting = false;
        int countingCardPoints = 0;
        int countingKeepPoints = 0;
        int countingDrawPoints = 0;

        int targetCardPoints = 0;
        int targetKeepPoints = 0;
        int tagetDrawPoints = 0;

        /// <summary>
        /// The event is static, so the handler is removed here; otherwise it would keep pointing at
        /// this destroyed panel.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            PointsManager.onMapPointsChanged -= TickRecyclePoints;
        }

        public void InitRecyclePointsAnimation(int targetCardPoints = 0, int targetKeepPoints = 0, int tagetDrawPoints = 0)
        {
            countingCardPoints = 0;
            countingKeepPoints = 0;
            countingDrawPoints = 0;
            this.targetCardPoints = targetCardPoints;
            this.targetKeepPoints = targetKeepPoints;
            this.tagetDrawPoints = tagetDrawPoints;

            // Removing first keeps a repeated call from subscribing the handler twice, which would
            // count two steps per event.
            PointsManager.onMapPointsChanged -= TickRecyclePoints;
            PointsManager.onMapPointsChanged += TickRecyclePoints;

            animationInitialized = true;

            Show(countingCardPoints, countingKeepPoints, countingDrawPoints);
        }


        /// <summary>
        /// allPoints is not read. If every counter has already reached its value, the displays jump
        /// to the final numbers and counting ends; on a fresh panel called with three zeros this
        /// branch is taken, so Show is never reached from here.
        /// </summary>
        public void SetRecyclePoints(int allPoints, int cardPoints, int keepPoints, int drawPoints)
        {
            if (countingCardPoints >= cardPoints && countingKeepPoints >= keepPoints && countingDrawPoints >= drawPoints)
            {
                cardPointsCategory.SetPoints(cardPoints);
                keepPointsCategory.SetPoints(keepPoints);
                drawPointsCategory.SetPoints(drawPoints);
                OnFinishedCounting();
            }
            else
            {
                if (!animationInitialized)
                {
                    InitRecyclePointsAnimation(cardPoints, keepPoints, drawPoints);
                }
                else
                {
                    this.targetCardPoints = cardPoints;
                    this.targetKeepPoints = keepPoints;
                    this.tagetDrawPoints = drawPoints;
                }
            }
        }

        private void Show(int cardPoints, int keepPoints, int drawPoints)
        {
            cardPointsCategory.SetPoints(cardPoints);
            keepPointsCategory.SetPoints(keepPoints);
            drawPointsCategory.SetPoints(drawPoints);

            SetContentActive(true);

            for (int i = 0; i < appearAnimations.Length; i++)
            {
                appearAnimations[i].DORestart();
            }
        }


        /// <summary>
        /// The map points value is ignored and the event serves only as a tick. Each counter below
        /// its target rises by one, so targets of 3, 1 and 0 show (1,1,0), (2,1,0) and (3,1,0), and
        /// the fourth tick changes nothing and finishes.
        /// </summary>
        private void TickRecyclePoints(int mapPoints)
        {
            bool finished = true;

            if (countingCardPoints < targetCardPoints)
            {
                countingCardPoints++;
                cardPointsCategory.SetPoints(countingCardPoints);
                finished = false;
            }
            if (countingKeepPoints < targetKeepPoints)
            {
                countingKeepPoints++;
                keepPointsCategory.SetPoints(countingKeepPoints);
                finished = false;
            }
            if (countingDrawPoints < tagetDrawPoints)
            {
                countingDrawPoints++;
                drawPointsCategory.SetPoints(countingDrawPoints);
                finished = false;
            }

            if (finished)
            {
                OnFinishedCounting();
            }
        }


        /// <summary>
        /// The flag makes the finish effects run at most once, even if both SetRecyclePoints and a
        /// tick reach here.
        /// </summary>
        private void OnFinishedCounting()
        {
            if (!finishedCounting)
            {
                finishedCounting = true;
                PointsManager.onMapPointsChanged -= TickRecyclePoints;

                cardPointsCategory.PlayCountingFinishedAnimations();
                keepPointsCategory.PlayCountingFinishedAnimations();
                drawPointsCategory.PlayCountingFinishedAnimations();

                for (int i = 0; i < countingFinishedAnimations.Length; i++)
                {
                    countingFinishedAnimations[i].DORestart();
                }
                // This second set is played backwards instead of restarted, and the counting
                // particles stop as counting ends.
                for (int i = 0; i < countingFinishedBackwardsAnimations.Length; i++)
                {
                    countingFinishedBackwardsAnimations[i].DOPlayBackwards();
                }

                countingParticles.Stop();
            }
        }
    }
}
