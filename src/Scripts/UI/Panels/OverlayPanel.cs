/*
 * Drives a full-screen fade overlay with two images: fade-in ramps fadeInImage from transparent to
 * opaque, and fade-out ramps fadeOutImage from opaque to transparent and then hides the content.
 * The isFadeIn and isFadeOut flags order requests, so a fade-out asked for during a fade-in, or a
 * fade-in during a fade-out, is chained onto the running fade's completion callbacks. A coroutine
 * waits slightly longer than the fade time and then invokes the stored callback chain. A fade-out
 * requested while the loading screen is active does not start until LoadingScreen.onComplete
 * fires.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.UI
{
    public class OverlayPanel : Panel
    {
        private static OverlayPanel instance;
        public bool IsFading { get { return isFadeIn || isFadeOut; } }
        /// <summary>
        /// When the instance is not set, the getter falls back to a scene search.
        /// </summary>
        public static OverlayPanel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<OverlayPanel>();
                }
                return instance;
            }
        }

        [SerializeField]
        private float fadeInTime = 1.5f;
        [SerializeField]
        private float fadeOutTime = 1.5f;
        [SerializeField]
        private Image fadeInImage;
        [SerializeField]
        private Image fadeOutImage;

        private Action onFadeOutComplete;
        private Action onFadeInComplete;
        private bool isFadeOut = false;
        private bool isFadeIn = false;

        public void Awake()
        {
            instance = this;
        }
        /// <summary>
        /// Clearing the callbacks drops any chained follow-up fades along with the instance.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            instance = null;
            onFadeOutComplete = null;
            onFadeInComplete = null;
        }

        public void StartFadeOut(Action onComplete = null)
        {
            if (isFadeOut)
            {
                // Joins the running fade-out, so onComplete runs when it finishes and nothing
                // restarts.
                onFadeOutComplete += onComplete;
            }
            else if (isFadeIn)
            {
                // FadeInCompleted sits ahead of this lambda in the chain, so isFadeIn is already
                // false when StartFadeOut runs again and takes the normal path.
                onFadeInComplete += () => StartFadeOut(onComplete);
            }
            else
            {
                // Assigning rather than adding discards callbacks from an earlier fade-out;
                // FadeOutCompleted is appended after the caller's callback, so it runs last.
                onFadeOutComplete = onComplete;
                onFadeOutComplete += FadeOutCompleted;
                isFadeOut = true;

                if (LoadingScreen.IsActive())
                {
                    // isFadeOut is already set, so requests made while the loading screen is up
                    // join or chain onto this pending fade-out.
                    LoadingScreen.onComplete += FadeOut;
                }
                else
                {
                    FadeOut();
                }
            }
        }

        /// <summary>
        /// Shows the fade-in image fully opaque at once, with no animation and no change to the
        /// fade flags.
        /// </summary>
        public void SetToOpaque()
        {
            fadeOutImage.gameObject.SetActive(false);
            fadeInImage.gameObject.SetActive(true);
            Show();
            fadeInImage.canvasRenderer.SetAlpha(1);
        }

        public void StartFadeIn(Action onComplete = null)
        {
            if (isFadeOut)
            {
                // FadeOutCompleted runs earlier in the chain and clears isFadeOut, so this retry
                // proceeds as a normal fade-in.
                this.onFadeOutComplete += () => StartFadeIn(onComplete);
                return;
            }

            // Assignment replaces any callback left from an earlier fade-in.
            onFadeInComplete = onComplete;
            onFadeInComplete += FadeInCompleted;
            this.isFadeIn = true;
            fadeOutImage.gameObject.SetActive(false);
            fadeInImage.gameObject.SetActive(true);
            Show();
            fadeInImage.canvasRenderer.SetAlpha(0);
            fadeInImage.CrossFadeAlpha(1, fadeInTime, false);

            // The wait is 0.05 s longer than the cross-fade, so a 1.5 s fade fires its callbacks
            // after 1.55 s.
            StartCoroutine(FadeWaitRoutine(fadeInTime + 0.05f, true));
        }

        private void FadeOut()
        {
            fadeOutImage.gameObject.SetActive(true);
            fadeInImage.gameObject.SetActive(false);
            Show();
            fadeOutImage.canvasRenderer.SetAlpha(1);
            fadeOutImage.CrossFadeAlpha(0, fadeOutTime, false);
            StartCoroutine(FadeWaitRoutine(fadeOutTime + 0.05f, false));
        }

        private System.Collections.IEnumerator FadeWaitRoutine(float fadeTime, bool fadeIn)
        {
            yield return new WaitForSeconds(fadeTime);
            if (fadeIn)
            {
                onFadeInComplete?.Invoke();
            }
            else
            {
                onFadeOutComplete?.Invoke();
            }
        }

        /// <summary>
        /// Runs as the last fade-out callback and hides the overlay once fadeOutImage has faded to
        /// transparent.
        /// </summary>
        public void FadeOutCompleted()
        {
            isFadeOut = false;
            Show(false);
        }

        public void FadeInCompleted()
        {
            isFadeIn = false;
        }
        
        public void Show(bool show = true)
        {
            ActivateContent(show);
        }
    }
}
