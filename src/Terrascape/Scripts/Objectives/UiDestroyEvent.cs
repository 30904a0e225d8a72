/*
 * Configures how a UI object is removed once Execute is called: not at all, immediately, after
 * fixedDuration, or when a DOTween animation completes. Execute stores the target GameObject, and
 * each path ends in Destroy, which removes that stored object.
 */
using System.Threading.Tasks;
using DG.Tweening;
using TerraScape.Utilities;
using UnityEngine;
using UnityEngine.Events;

namespace TerraScape.Objectives
{
    [System.Serializable]
    public sealed class UiDestroyEvent
    {
        [SerializeField] private DestroyTriggerType destroyTriggerType = DestroyTriggerType.None;
        /// <summary>
        /// Passed unchanged to TaskHelper.DelayTask when the trigger type is FixedDuration.
        /// </summary>
        [SerializeField, MyBox.ConditionalField("destroyTriggerType", false, DestroyTriggerType.FixedDuration)] private float fixedDuration = 1;
        [SerializeField, MyBox.ConditionalField("destroyTriggerType", false, DestroyTriggerType.Dotween), Tooltip("Will play the animation after adding itself as a On Complete listener.")]
        private bool playDoTweenAnimation = true;
        [SerializeField, MyBox.ConditionalField("destroyTriggerType", false, DestroyTriggerType.Dotween), Tooltip("Will destroy itself after the dotween animation is completed make sure OnCompleted is enabled.")]
        private DOTweenAnimation dotweenAnimation;

        /// <summary>
        /// Overwritten on every Execute, so a timer or tween still pending destroys whichever
        /// object was passed most recently.
        /// </summary>
        private GameObject gameObject;

        public void Execute(GameObject gameObject)
        {
            this.gameObject = gameObject;

            switch (destroyTriggerType)
            {
                case DestroyTriggerType.None:
                    break;
                case DestroyTriggerType.Immediate:
                    // Destroy immediately
                    Destroy();
                    break;
                case DestroyTriggerType.FixedDuration:
                    // Destroy after some time
                    AsyncTimer();
                    break;
                case DestroyTriggerType.Dotween:
                    // Destroy after the dotween animation
                    if (dotweenAnimation != null)
                    {
                        // A listener is added on every Execute; with playDoTweenAnimation off,
                        // something else must play the tween, or the object is never destroyed.
                        dotweenAnimation.onComplete.AddListener(Destroy);
                        if (playDoTweenAnimation)
                        {
                            dotweenAnimation.DOPlay();
                        }
                    }
                    break;
            }
        }

        private async Task AsyncTimer()
        {
            await TaskHelper.WaitOrCancel(TaskHelper.DelayTask(fixedDuration));
            Destroy();
        }

        private void Destroy()
        {
            // Unity's Object.Destroy removes the object at the end of the current frame, not
            // immediately.
            Object.Destroy(gameObject);
        }

        public enum DestroyTriggerType
        {
            None,
            Immediate,
            FixedDuration,
            Dotween
        }
    }
}
