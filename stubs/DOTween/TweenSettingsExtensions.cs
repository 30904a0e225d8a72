// Stand-in for DOTween's tween settings extensions (DOTween): chained ease and completion callback.
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null && t.isActive)
            {
                t.ease = ease;
            }
            return t;
        }

        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            if (t != null && t.isActive)
            {
                t.ease = Ease.INTERNAL_Custom;
                t.easeCurve = animCurve;
            }
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.isActive)
            {
                t.onComplete = action;
            }
            return t;
        }
    }
}
