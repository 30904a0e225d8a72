// Stand-in for DOTween's ease equations (DOTween): maps a normalized time to an eased fraction.
using System;
using UnityEngine;

namespace DG.Tweening.Core.Easing
{
    public static class EaseManager
    {
        private const float HalfPi = (float)(Math.PI / 2.0);
        private const float TwoPi = (float)(Math.PI * 2.0);

        public static float Evaluate(Ease ease, AnimationCurve customCurve, float t, float overshootOrAmplitude = 1.70158f, float period = 0f)
        {
            if (t <= 0f && ease != Ease.INTERNAL_Custom)
            {
                return 0f;
            }
            if (t >= 1f && ease != Ease.INTERNAL_Custom)
            {
                return 1f;
            }
            float s = overshootOrAmplitude;
            float p = period <= 0f ? 0.3f : period;
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InSine:
                    return 1f - (float)Math.Cos(t * HalfPi);
                case Ease.OutSine:
                    return (float)Math.Sin(t * HalfPi);
                case Ease.InOutSine:
                    return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
                case Ease.InQuad:
                    return t * t;
                case Ease.Unset:
                case Ease.OutQuad:
                    return -t * (t - 2f);
                case Ease.InOutQuad:
                    return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                case Ease.InCubic:
                    return t * t * t;
                case Ease.OutCubic:
                    return Pow(t - 1f, 3) + 1f;
                case Ease.InOutCubic:
                    return t < 0.5f ? 4f * t * t * t : 1f + 4f * Pow(t - 1f, 3);
                case Ease.InQuart:
                    return Pow(t, 4);
                case Ease.OutQuart:
                    return 1f - Pow(t - 1f, 4);
                case Ease.InOutQuart:
                    return t < 0.5f ? 8f * Pow(t, 4) : 1f - 8f * Pow(t - 1f, 4);
                case Ease.InQuint:
                    return Pow(t, 5);
                case Ease.OutQuint:
                    return 1f + Pow(t - 1f, 5);
                case Ease.InOutQuint:
                    return t < 0.5f ? 16f * Pow(t, 5) : 1f + 16f * Pow(t - 1f, 5);
                case Ease.InExpo:
                    return (float)Math.Pow(2, 10 * (t - 1f));
                case Ease.OutExpo:
                    return 1f - (float)Math.Pow(2, -10 * t);
                case Ease.InOutExpo:
                    return t < 0.5f ? 0.5f * (float)Math.Pow(2, 20 * t - 10) : 1f - 0.5f * (float)Math.Pow(2, -20 * t + 10);
                case Ease.InCirc:
                    return 1f - (float)Math.Sqrt(1f - t * t);
                case Ease.OutCirc:
                    return (float)Math.Sqrt(1f - (t - 1f) * (t - 1f));
                case Ease.InOutCirc:
                    return t < 0.5f
                        ? 0.5f * (1f - (float)Math.Sqrt(1f - 4f * t * t))
                        : 0.5f * ((float)Math.Sqrt(1f - (2f * t - 2f) * (2f * t - 2f)) + 1f);
                case Ease.InBack:
                    return t * t * ((s + 1f) * t - s);
                case Ease.OutBack:
                    return (t - 1f) * (t - 1f) * ((s + 1f) * (t - 1f) + s) + 1f;
                case Ease.InOutBack:
                    s *= 1.525f;
                    return t < 0.5f
                        ? 0.5f * (4f * t * t * ((s + 1f) * 2f * t - s))
                        : 0.5f * ((2f * t - 2f) * (2f * t - 2f) * ((s + 1f) * (2f * t - 2f) + s) + 2f);
                case Ease.InElastic:
                    return -Elastic(t, s, p);
                case Ease.OutElastic:
                    return Elastic(1f - t, s, p) + 1f;
                case Ease.InOutElastic:
                    return t < 0.5f ? -0.5f * Elastic(2f * t, s, p * 1.5f) : 0.5f * Elastic(2f - 2f * t, s, p * 1.5f) + 1f;
                case Ease.InBounce:
                    return 1f - OutBounce(1f - t);
                case Ease.OutBounce:
                    return OutBounce(t);
                case Ease.InOutBounce:
                    return t < 0.5f ? 0.5f * (1f - OutBounce(1f - 2f * t)) : 0.5f * OutBounce(2f * t - 1f) + 0.5f;
                case Ease.INTERNAL_Zero:
                    return 1f;
                case Ease.INTERNAL_Custom:
                    return customCurve != null ? customCurve.Evaluate(t) : t;
                default:
                    return t;
            }
        }

        private static float Pow(float value, int power)
        {
            return (float)Math.Pow(value, power);
        }

        private static float Elastic(float t, float amplitude, float p)
        {
            float a = Math.Max(1f, amplitude);
            float s = p / TwoPi * (float)Math.Asin(1f / a);
            float u = t - 1f;
            return a * (float)Math.Pow(2, 10 * u) * (float)Math.Sin((u - s) * TwoPi / p);
        }

        private static float OutBounce(float t)
        {
            if (t < 1f / 2.75f)
            {
                return 7.5625f * t * t;
            }
            if (t < 2f / 2.75f)
            {
                t -= 1.5f / 2.75f;
                return 7.5625f * t * t + 0.75f;
            }
            if (t < 2.5f / 2.75f)
            {
                t -= 2.25f / 2.75f;
                return 7.5625f * t * t + 0.9375f;
            }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }
    }
}
