// Stand-in for DOTween's shortcut extensions (DOTween): tweens on Transform position, scale, path and Material colour.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return To(target, () => target.position, x => target.position = snapping ? Round(x) : x, endValue, duration, LerpVector3);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return To(target, () => target.localScale, x => target.localScale = x, endValue, duration, LerpVector3);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return To(target, () => target.localScale.x, x =>
            {
                Vector3 scale = target.localScale;
                scale.x = x;
                target.localScale = scale;
            }, endValue, duration, (a, b, p) => a + (b - a) * p);
        }

        public static Tweener DOColor(this Material target, Color endValue, float duration)
        {
            return To(target, () => target.color, x => target.color = x, endValue, duration, (a, b, p) => a + (b - a) * p);
        }

        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear,
            PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            TweenPath tweenPath = null;
            Tweener tweener = new Tweener();
            tweener.target = target;
            tweener.duration = duration;
            tweener.startup = () => tweenPath = new TweenPath(target.position, path, pathType);
            tweener.apply = p =>
            {
                Vector3 position = tweenPath.Evaluate(p);
                if (pathMode == PathMode.TopDown2D)
                {
                    position.y = target.position.y;
                }
                else if (pathMode == PathMode.Sidescroller2D)
                {
                    position.z = target.position.z;
                }
                target.position = position;
            };
            TweenManager.Add(tweener);
            return tweener;
        }

        internal static Tweener To<T>(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            T startValue = default(T);
            Tweener tweener = new Tweener();
            tweener.target = target;
            tweener.duration = duration;
            tweener.startup = () => startValue = getter();
            tweener.apply = p => setter(lerp(startValue, endValue, p));
            TweenManager.Add(tweener);
            return tweener;
        }

        private static Vector3 LerpVector3(Vector3 a, Vector3 b, float p)
        {
            return a + (b - a) * p;
        }

        private static Vector3 Round(Vector3 v)
        {
            return new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z));
        }
    }

    internal sealed class TweenPath
    {
        private readonly List<Vector3[]> segments = new List<Vector3[]>();
        private readonly PathType type;

        internal TweenPath(Vector3 start, Vector3[] waypoints, PathType type)
        {
            this.type = type;
            Vector3 previous = start;
            if (type == PathType.CubicBezier)
            {
                for (int i = 0; i + 2 < waypoints.Length; i += 3)
                {
                    segments.Add(new[] { previous, waypoints[i + 1], waypoints[i + 2], waypoints[i] });
                    previous = waypoints[i];
                }
                return;
            }
            List<Vector3> points = new List<Vector3> { start };
            points.AddRange(waypoints);
            for (int i = 0; i + 1 < points.Count; i++)
            {
                Vector3 before = i > 0 ? points[i - 1] : points[i];
                Vector3 after = i + 2 < points.Count ? points[i + 2] : points[i + 1];
                segments.Add(new[] { before, points[i], points[i + 1], after });
            }
        }

        internal Vector3 Evaluate(float progress)
        {
            if (segments.Count == 0)
            {
                return Vector3.zero;
            }
            float scaled = Mathf.Clamp01(progress) * segments.Count;
            int index = Math.Min((int)scaled, segments.Count - 1);
            float t = scaled - index;
            Vector3[] s = segments[index];
            float u = 1f - t;
            switch (type)
            {
                case PathType.CubicBezier:
                    return u * u * u * s[0] + 3f * u * u * t * s[1] + 3f * u * t * t * s[2] + t * t * t * s[3];
                case PathType.CatmullRom:
                    return 0.5f * (2f * s[1] + (s[2] - s[0]) * t + (2f * s[0] - 5f * s[1] + 4f * s[2] - s[3]) * (t * t)
                        + (3f * s[1] - s[0] - 3f * s[2] + s[3]) * (t * t * t));
                default:
                    return s[1] + (s[2] - s[1]) * t;
            }
        }
    }
}
