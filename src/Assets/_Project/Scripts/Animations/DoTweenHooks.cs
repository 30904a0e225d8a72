/*
 * Runs a callback once a DOTweenAnimation finishes. DeactivateAfterAnimation stores the callback
 * and attaches OnAnimationComplete to the tween's onComplete event for Play and Restart, or to its
 * onRewind event for PlayBackwards and Rewind, then starts the tween. OnAnimationComplete invokes
 * the stored callback and clears it, so the callback runs at most once per request. When no tween
 * is found, the callback runs at once.
 */
using DG.Tweening;
using System;
using TerraScape.Utilities;
using UnityEngine;
using UnityEngine.Serialization;

namespace TerraScape.Animations
{
    public class DoTweenHooks : MonoBehaviour
    {
        [Header("PLACE THIS COMPONENT ONTO THE PANEL'S CONTENT")]

        [Space(20)]
        [Header("Deactivation - NOTE: YOU NEED TO ENABLE 'OnComplete' AND 'OnRewind' ON THE 'DOTweenAnimation' FOR THIS TO WORK")]
        [SerializeField, FormerlySerializedAs("animation")] private DOTweenAnimation doTweenAnimation;
        [SerializeField] private DoTweenAction action;


        private Action deactivateCallback = null;

        void Start()
        {
            // add hooked animation if missing
            if (doTweenAnimation == null)
            {
                // This fallback runs only in Start, so a DeactivateAfterAnimation call made before
                // Start, with nothing assigned in the inspector, takes the immediate-callback
                // path.
                doTweenAnimation = GetComponent<DOTweenAnimation>();
            }
        }
        private void OnDestroy()
        {
            if (doTweenAnimation != null)
            {
                doTweenAnimation.onComplete.RemoveListener(OnAnimationComplete);
            }
        }

        // to skip the animation and finish fast
        public void FinishCallbackImmediately()
        {
            // Because the callback is invoked and cleared here, the tween's later event finds no
            // callback and does nothing.
            OnAnimationComplete();
        }

        public void DeactivateAfterAnimation(Action callback)
        {
            if (doTweenAnimation != null)
            {
                // A new call replaces any callback still pending from an earlier call, and that
                // earlier callback then never runs.
                deactivateCallback = callback;
                switch (action)
                {
                    case DoTweenAction.Play:
                        ResetOnComplete();
                        doTweenAnimation.DOPlay();
                        break;
                    case DoTweenAction.PlayBackwards:
                        ResetOnRewind();
                        doTweenAnimation.DOPlayBackwards();
                        break;
                    case DoTweenAction.Restart:
                        ResetOnComplete();
                        doTweenAnimation.DORestart();
                        break;
                    case DoTweenAction.Rewind:
                        ResetOnRewind();
                        doTweenAnimation.DORewind();
                        break;
                    // For any other action value the callback stays stored until
                    // FinishCallbackImmediately is called.
                    default:
                        break;
                }
            }
            else
            {
                OnAnimationComplete();
            }
        }

        private void ResetOnComplete()
        {
            if (doTweenAnimation.onComplete == null) { doTweenAnimation.onComplete = new UnityEngine.Events.UnityEvent(); }
            // Removing before adding keeps OnAnimationComplete registered only once when this
            // method is called repeatedly.
            doTweenAnimation.onComplete.RemoveListener(OnAnimationComplete);
            doTweenAnimation.onComplete.AddListener(OnAnimationComplete);
        }
        private void ResetOnRewind()
        {
            if (doTweenAnimation.onRewind == null) { doTweenAnimation.onRewind = new UnityEngine.Events.UnityEvent(); }
            doTweenAnimation.onRewind.RemoveListener(OnAnimationComplete);
            doTweenAnimation.onRewind.AddListener(OnAnimationComplete);
        }
        private void OnAnimationComplete()
        {
            deactivateCallback?.Invoke();
            deactivateCallback = null;
        }
    }
}
