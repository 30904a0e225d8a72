// Stand-in for DOTween's static DOTween class and tween manager (DOTween): live tweens advanced each frame.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static void Clear(bool destroy = false)
        {
            TweenManager.Clear();
        }
    }

    internal static class TweenManager
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static DOTweenRunner runner;

        internal static void Add(Tween tween)
        {
            if (runner == null)
            {
                GameObject go = new GameObject("[DOTween]");
                Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<DOTweenRunner>();
            }
            tweens.Add(tween);
        }

        internal static void Kill(Tween tween, bool complete)
        {
            if (!tween.isActive)
            {
                return;
            }
            if (complete && !tween.IsComplete)
            {
                tween.Goto(float.MaxValue);
                if (!tween.isActive)
                {
                    return;
                }
            }
            tween.isActive = false;
            tween.isPlaying = false;
            tweens.Remove(tween);
            tween.onKill?.Invoke();
        }

        internal static void Clear()
        {
            foreach (Tween tween in tweens)
            {
                tween.isActive = false;
                tween.isPlaying = false;
            }
            tweens.Clear();
        }

        internal static void Update(float deltaTime)
        {
            foreach (Tween tween in tweens.ToArray())
            {
                tween.Update(deltaTime);
            }
        }
    }

    internal sealed class DOTweenRunner : MonoBehaviour
    {
        private void Update()
        {
            TweenManager.Update(Time.deltaTime);
        }
    }
}
