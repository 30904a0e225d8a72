// Stand-in for DOTween Pro's DOTweenAnimation component (DOTween): its timing fields and play controls, with its events.
using UnityEngine;
using UnityEngine.Events;

namespace DG.Tweening
{
    public class DOTweenAnimation : MonoBehaviour
    {
        public float delay;
        public float duration = 1f;
        public Ease easeType = Ease.OutQuad;
        public int loops = 1;
        public LoopType loopType;
        public bool autoPlay = true;
        public bool autoKill;
        public Transform endValueTransform;
        public UnityEvent onComplete = new UnityEvent();
        public UnityEvent onRewind = new UnityEvent();

        private Tweener tween;

        private void Start()
        {
            if (autoPlay)
            {
                DOPlay();
            }
        }

        private void OnDestroy()
        {
            if (tween != null)
            {
                TweenManager.Kill(tween, false);
                tween = null;
            }
        }

        public void DOPlay()
        {
            Tweener t = GetTween();
            if (t != null && !t.IsComplete)
            {
                t.isBackwards = false;
                t.isPlaying = true;
            }
        }

        public void DOPlayBackwards()
        {
            Tweener t = GetTween();
            if (t != null && t.elapsed > 0f)
            {
                t.isBackwards = true;
                t.isPlaying = true;
            }
        }

        public void DORestart()
        {
            Tweener t = GetTween();
            if (t != null)
            {
                t.elapsed = 0f;
                t.elapsedDelay = 0f;
                t.isBackwards = false;
                t.isPlaying = true;
            }
        }

        public void DORewind()
        {
            Tweener t = GetTween();
            if (t != null)
            {
                t.isPlaying = false;
                t.isBackwards = false;
                t.elapsedDelay = 0f;
                t.Goto(0f);
                onRewind?.Invoke();
            }
        }

        private Tweener GetTween()
        {
            if (tween != null && tween.isActive)
            {
                return tween;
            }
            tween = new Tweener();
            tween.target = this;
            tween.duration = duration;
            tween.delay = delay;
            tween.loops = loops;
            tween.loopType = loopType;
            tween.ease = easeType;
            tween.autoKill = autoKill;
            tween.isPlaying = false;
            tween.onComplete = () => onComplete?.Invoke();
            tween.onRewind = () => onRewind?.Invoke();
            TweenManager.Add(tween);
            return tween;
        }
    }
}
