// Stand-in for DOTween's Tween and Tweener (DOTween): timing, delay, loops, ease and callbacks of one tween.
using System;
using DG.Tweening.Core.Easing;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal object target;
        internal float duration;
        internal float delay;
        internal float elapsedDelay;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal AnimationCurve easeCurve;
        internal bool autoKill = true;
        internal bool isActive = true;
        internal bool isPlaying = true;
        internal bool isBackwards;
        internal bool startupDone;
        internal bool started;
        internal float elapsed;
        internal TweenCallback onStart;
        internal TweenCallback onUpdate;
        internal TweenCallback onStepComplete;
        internal TweenCallback onComplete;
        internal TweenCallback onRewind;
        internal TweenCallback onKill;

        internal bool IsComplete
        {
            get { return loops >= 0 && elapsed >= FullDuration; }
        }

        private float FullDuration
        {
            get { return loops < 0 ? float.PositiveInfinity : duration * loops; }
        }

        internal bool TargetDestroyed()
        {
            UnityEngine.Object unityTarget = target as UnityEngine.Object;
            return !ReferenceEquals(unityTarget, null) && unityTarget == null;
        }

        internal void Update(float dt)
        {
            if (!isActive || !isPlaying)
            {
                return;
            }
            if (TargetDestroyed())
            {
                TweenManager.Kill(this, false);
                return;
            }
            if (!isBackwards && elapsedDelay < delay)
            {
                elapsedDelay += dt;
                if (elapsedDelay < delay)
                {
                    return;
                }
                dt = elapsedDelay - delay;
                elapsedDelay = delay;
            }
            Goto(elapsed + (isBackwards ? -dt : dt));
        }

        internal void Goto(float to)
        {
            if (!startupDone)
            {
                startupDone = true;
                Startup();
            }
            if (!started)
            {
                started = true;
                onStart?.Invoke();
            }
            float full = FullDuration;
            float from = elapsed;
            elapsed = Math.Max(0f, Math.Min(to, full));
            Apply();
            if (!isActive)
            {
                return;
            }
            onUpdate?.Invoke();
            if (duration > 0f && elapsed > from)
            {
                int passed = (int)(Math.Min(elapsed, full - 0.0001f) / duration) - (int)(from / duration);
                for (int i = 0; i < passed && isActive; i++)
                {
                    onStepComplete?.Invoke();
                }
            }
            if (!isActive)
            {
                return;
            }
            if (loops >= 0 && elapsed >= full && from < full)
            {
                isPlaying = false;
                onStepComplete?.Invoke();
                onComplete?.Invoke();
                if (autoKill && isActive)
                {
                    TweenManager.Kill(this, false);
                }
            }
            else if (elapsed <= 0f && from > 0f && isBackwards)
            {
                isPlaying = false;
                onRewind?.Invoke();
            }
        }

        private void Apply()
        {
            int loop;
            float t;
            if (duration <= 0f)
            {
                loop = Math.Max(0, loops - 1);
                t = elapsed > 0f || IsComplete ? 1f : 0f;
            }
            else if (loops >= 0 && elapsed >= FullDuration)
            {
                loop = loops - 1;
                t = 1f;
            }
            else
            {
                loop = (int)(elapsed / duration);
                t = (elapsed - loop * duration) / duration;
            }
            if (loopType == LoopType.Yoyo && loop % 2 == 1)
            {
                t = 1f - t;
            }
            float eased = EaseManager.Evaluate(ease, easeCurve, t);
            if (loopType == LoopType.Incremental)
            {
                eased += loop;
            }
            ApplyValue(eased);
        }

        internal virtual void Startup()
        {
        }

        internal virtual void ApplyValue(float progress)
        {
        }
    }

    public class Tweener : Tween
    {
        internal Action startup;
        internal Action<float> apply;

        internal override void Startup()
        {
            startup?.Invoke();
        }

        internal override void ApplyValue(float progress)
        {
            apply?.Invoke(progress);
        }
    }
}
