// Stand-in for UnityEngine's AnimationCurve, Keyframe and Gradient (Unity engine): curves and colour ramps evaluated for real.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        [SerializeField] private float m_Time;
        [SerializeField] private float m_Value;
        [SerializeField] private float m_InTangent;
        [SerializeField] private float m_OutTangent;

        public Keyframe(float time, float value)
            : this(time, value, 0f, 0f)
        {
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            m_Time = time;
            m_Value = value;
            m_InTangent = inTangent;
            m_OutTangent = outTangent;
        }

        public float time { get { return m_Time; } set { m_Time = value; } }
        public float value { get { return m_Value; } set { m_Value = value; } }
        public float inTangent { get { return m_InTangent; } set { m_InTangent = value; } }
        public float outTangent { get { return m_OutTangent; } set { m_OutTangent = value; } }
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] private Keyframe[] m_Curve;

        public AnimationCurve()
        {
            m_Curve = new Keyframe[0];
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public WrapMode preWrapMode { get; set; } = WrapMode.ClampForever;
        public WrapMode postWrapMode { get; set; } = WrapMode.ClampForever;

        public Keyframe[] keys
        {
            get { return (Keyframe[])Curve.Clone(); }
            set
            {
                List<Keyframe> sorted = new List<Keyframe>(value ?? new Keyframe[0]);
                sorted.Sort((a, b) => a.time.CompareTo(b.time));
                m_Curve = sorted.ToArray();
            }
        }

        private Keyframe[] Curve
        {
            get { return m_Curve ?? (m_Curve = new Keyframe[0]); }
        }

        public float Evaluate(float time)
        {
            Keyframe[] k = Curve;
            if (k.Length == 0)
            {
                return 0f;
            }
            if (k.Length == 1)
            {
                return k[0].value;
            }
            float start = k[0].time;
            float end = k[k.Length - 1].time;
            float span = end - start;
            if (time < start && span > 0f)
            {
                time = Wrap(time, start, span, preWrapMode);
            }
            else if (time > end && span > 0f)
            {
                time = Wrap(time, start, span, postWrapMode);
            }
            if (time <= start)
            {
                return k[0].value;
            }
            if (time >= end)
            {
                return k[k.Length - 1].value;
            }
            int i = 0;
            while (i < k.Length - 2 && time >= k[i + 1].time)
            {
                i++;
            }
            return Hermite(k[i], k[i + 1], time);
        }

        private static float Wrap(float time, float start, float span, WrapMode mode)
        {
            if (mode == WrapMode.Loop)
            {
                return start + Mathf.Repeat(time - start, span);
            }
            if (mode == WrapMode.PingPong)
            {
                return start + Mathf.PingPong(time - start, span);
            }
            return time;
        }

        private static float Hermite(Keyframe a, Keyframe b, float time)
        {
            float dt = b.time - a.time;
            if (dt <= 0f || float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent))
            {
                return a.value;
            }
            float s = (time - a.time) / dt;
            float s2 = s * s;
            float s3 = s2 * s;
            float h00 = 2f * s3 - 3f * s2 + 1f;
            float h10 = s3 - 2f * s2 + s;
            float h01 = -2f * s3 + 3f * s2;
            float h11 = s3 - s2;
            return h00 * a.value + h10 * dt * a.outTangent + h01 * b.value + h11 * dt * b.inTangent;
        }
    }

    public enum GradientMode
    {
        Blend = 0,
        Fixed = 1
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    [Serializable]
    public class Gradient
    {
        [SerializeField] private GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        [SerializeField] private GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public GradientMode mode { get; set; }

        public GradientColorKey[] colorKeys
        {
            get { return (GradientColorKey[])m_ColorKeys.Clone(); }
            set
            {
                List<GradientColorKey> list = new List<GradientColorKey>(value ?? new GradientColorKey[0]);
                list.Sort((a, b) => a.time.CompareTo(b.time));
                m_ColorKeys = list.ToArray();
            }
        }

        public GradientAlphaKey[] alphaKeys
        {
            get { return (GradientAlphaKey[])m_AlphaKeys.Clone(); }
            set
            {
                List<GradientAlphaKey> list = new List<GradientAlphaKey>(value ?? new GradientAlphaKey[0]);
                list.Sort((a, b) => a.time.CompareTo(b.time));
                m_AlphaKeys = list.ToArray();
            }
        }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        public Color Evaluate(float time)
        {
            time = Mathf.Clamp01(time);
            Color c = Color.white;
            if (m_ColorKeys.Length > 0)
            {
                int i = Segment(m_ColorKeys.Length, j => m_ColorKeys[j].time, time);
                GradientColorKey a = m_ColorKeys[i];
                GradientColorKey b = m_ColorKeys[Math.Min(i + 1, m_ColorKeys.Length - 1)];
                c = Color.Lerp(a.color, b.color, Fraction(a.time, b.time, time));
            }
            if (m_AlphaKeys.Length > 0)
            {
                int i = Segment(m_AlphaKeys.Length, j => m_AlphaKeys[j].time, time);
                GradientAlphaKey a = m_AlphaKeys[i];
                GradientAlphaKey b = m_AlphaKeys[Math.Min(i + 1, m_AlphaKeys.Length - 1)];
                c.a = Mathf.Lerp(a.alpha, b.alpha, Fraction(a.time, b.time, time));
            }
            else
            {
                c.a = 1f;
            }
            return c;
        }

        private float Fraction(float from, float to, float time)
        {
            if (mode == GradientMode.Fixed)
            {
                return time >= to ? 1f : 0f;
            }
            return to > from ? Mathf.Clamp01((time - from) / (to - from)) : 0f;
        }

        private static int Segment(int count, Func<int, float> timeAt, float time)
        {
            int i = 0;
            while (i < count - 1 && time > timeAt(i + 1))
            {
                i++;
            }
            return i;
        }
    }
}
