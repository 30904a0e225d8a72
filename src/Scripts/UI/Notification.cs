/*
 * Shows a notification panel and decides when to hide it, using timers, hover state and an
 * optional DoTween hide animation. ShowNotification replaces a shared CancellationTokenSource,
 * stores the callbacks, and starts delay tasks that mark the panel hideable and then call
 * HideNotification. A separate max-lifetime task forces hiding by clearing the hover flag.
 * HideNotification goes ahead only once the panel is hideable and not held by hover, then either
 * starts the hide animation or calls Hide directly. On the animation path, OnDoTweenComplete calls
 * HideNotification again, and Hide cancels pending waits, destroys previews and runs the hidden
 * callback.
 */
using MyBox;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TerraScape.Animations;
using TerraScape.Utilities;
using UnityEngine;
using UnityEngine.Events;

namespace TerraScape.UI
{
    public class Notification : Panel
    {
        [SerializeField] bool keepShowingOnHover = true;

        [Header("NOTIFICATION")]
        [SerializeField] NotificationHover hover;

        [ConditionalField(nameof(hideCondition), false, HideCondition.TimeBased, HideCondition.TimeAndInteractionBased)]
        [SerializeField] protected float panelLifetime = 3.0f;
        [ConditionalField(nameof(hideCondition), false, HideCondition.InteractionBased, HideCondition.TimeAndInteractionBased)]
        [SerializeField] protected float interactionHideDealy = 0.5f;
        [Tooltip("If true keep in mind to reference 'UnlockNotification.HideUnlockNotification' in one of the triggered DoTWeen animations (onComplete)!")]
        [SerializeField] protected bool hideWithAnimation = true;
        [SerializeField, Separator] protected HideCondition hideCondition;

        [ConditionalField(nameof(hideWithAnimation))]
        [SerializeField] protected DoTweenAnimationTrigger animationTrigger;

        [Tooltip("Hide after X seconds NO MATTER WHAT")]
        [SerializeField] protected float absolutePanelMaxLifetimeSec = 30f;
        [SerializeField] UnityEvent onShowNotification;

        /// <summary>
        /// Invoked by Hide after the content is deactivated.
        /// </summary>
        protected Action hiddenCallback;
        /// <summary>
        /// Invoked by TriggerHide just before the hide animation restarts, then cleared.
        /// </summary>
        protected Action beforeHideCallback;

        /// <summary>
        /// Every entry is destroyed and the list cleared each time Hide runs.
        /// </summary>
        protected List<GameObject> previews = new List<GameObject>();

        async Task HideAfterDelayTask(float seconds)
        {
            await TaskHelper.WaitOrCancel(TaskHelper.DelayTask(seconds), cancellationTokenSource);
            HideNotification();
        }

        IEnumerator HideAfterDelayCoroutine(float seconds)
        {
            yield return new WaitForSeconds(seconds);
            HideNotification();
        }

        async Task HideAfterAbsolutePanelMaxLifetimeTask(float seconds)
        {
            await TaskHelper.WaitOrCancel(TaskHelper.DelayTask(seconds), cancellationTokenSource);
            // Forcing both flags means neither a pending interaction delay nor hovering can block
            // this hide.
            isHideable = true;
            isHovering = false;
            HideNotification();
        }

        IEnumerator HideAfterAbsolutePanelMaxLifetimeCoroutine(float seconds)
        {
            yield return new WaitForSeconds(seconds);
            isHideable = true;
            isHovering = false;
            HideNotification();
        }

        /// <summary>
        /// Shared by every delay task. ShowNotification replaces it after cancelling it, and Hide
        /// cancels it.
        /// </summary>
        CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

        public bool isNotificationActive { get; protected set; }

        public bool isHideable { get; protected set; }
        bool isHovering;
        bool hideAfterAnimation;

        public override void Start()
        {
            base.Start();
            // Lets the panel's DoTween completion feed back into the hide logic.
            onDoTweenComplete += OnDoTweenComplete;
        }

        protected void ShowNotification(Action onHiddenCallback = null, Action onBeforeHideCallback = null)
        {
            // The old source is cancelled before it is replaced, so waits started for an earlier
            // showing hold a cancelled token while new waits get a fresh one.
            cancellationTokenSource.Cancel();
            cancellationTokenSource = new CancellationTokenSource();
            isNotificationActive = true;
            isHideable = false;
            hiddenCallback = onHiddenCallback;
            beforeHideCallback = onBeforeHideCallback;
            onShowNotification?.Invoke();

            if (hover != null)
            {
                hover.Initialize(OnHover);
            }

            if (hideCondition == HideCondition.TimeBased || hideCondition == HideCondition.TimeAndInteractionBased)
            {
                // Example: with panelLifetime 3 and interactionHideDealy 0.5, the panel becomes
                // hideable at 0.5 s and tries to hide at 3 s.
                TaskHelper.LogExceptions(TaskHelper.WaitOrCancel(SetHideableAfterDelayTask(interactionHideDealy)));

                TaskHelper.LogExceptions(TaskHelper.WaitOrCancel(HideAfterDelayTask(panelLifetime)));
            }

            if (hideCondition == HideCondition.InteractionBased)
            {
                // Interaction-based panels become hideable only here. Hiding then waits for a
                // hover exit or another HideNotification call.
                SetHideableAfterDelayTask(interactionHideDealy); // Don't need to cancel this one, since it is probably still necessary
            }

            // Started for every hide condition, so absolutePanelMaxLifetimeSec (default 30) caps
            // how long the panel stays.
            HideAfterAbsolutePanelMaxLifetimeTask(absolutePanelMaxLifetimeSec);

            SetPanelInteractable(false, true);
            RebuildLayout();
        }

        async Task SetHideableAfterDelayTask(float seconds)
        {
            await TaskHelper.WaitOrCancel(TaskHelper.DelayTask(seconds), cancellationTokenSource);
            isHideable = true;
        }

        IEnumerator SetHideableAfterDelayCoroutine(float seconds)
        {
            yield return new WaitForSeconds(seconds);
            isHideable = true;
        }

        void OnHover(bool hover)
        {
            // Entering only records the state that HideNotification checks. Leaving immediately
            // attempts a hide.
            isHovering = hover;

            if (!hover)
            {
                HideNotification();
            }
        }

        public void HideNotification()
        {
            if (!isActive)
            {
                return;
            }

            if (!IsPanelInteractable())
            {
                // While the panel is not interactable, each call flips this flag.
                // OnDoTweenComplete reads it to decide whether to retry hiding.
                hideAfterAnimation = !hideAfterAnimation;
            }

            // Example: if keepShowingOnHover and isHovering are both true, hiding is blocked even
            // when isHideable is true.
            if (isHideable && (!keepShowingOnHover || !isHovering))
            {
                if (hideWithAnimation && animationTrigger != null)
                {
                    TriggerHide();
                }
                else
                {
                    Hide();
                }
            }
        }

        void OnDoTweenComplete()
        {
            if (hideAfterAnimation)
            {
                // Sets hideable itself, because TriggerHide cleared it before the animation
                // started.
                isHideable = true;
                HideNotification();
            }
        }

        protected void TriggerHide()
        {
            if (isHideable && (!keepShowingOnHover || !isHovering))
            {
                // Clearing isHideable stops repeated calls from restarting the animation while it
                // plays.
                isHideable = false;
                beforeHideCallback?.Invoke();
                beforeHideCallback = null;

                animationTrigger.TriggerAnimations(DoTweenAction.Restart);
            }
        }

        public void Hide()
        {
            if (isNotificationActive)
            {
                cancellationTokenSource.Cancel();

                isNotificationActive = false;
                isHideable = false;
                hideAfterAnimation = false;

                foreach (var preview in previews)
                {
                    Destroy(preview);
                }
                previews.Clear();

                ActivateContent(false);
                // The callback is copied and cleared before it is invoked, so a callback that
                // shows the notification again can store a new one without it being wiped.
                Action callback = hiddenCallback;
                hiddenCallback = null;
                callback?.Invoke();
            }
        }
    }
}
