// Stand-in for the parts of Unity.Mathematics, Unity.VisualScripting and UnityEngine.Animations whose namespaces the game imports.
using System;

namespace Unity.Mathematics
{
    public static class math
    {
        public const float PI = (float)Math.PI;

        public static float min(float x, float y) { return Math.Min(x, y); }
        public static float max(float x, float y) { return Math.Max(x, y); }
        public static float clamp(float x, float a, float b) { return Math.Max(a, Math.Min(b, x)); }
        public static float lerp(float x, float y, float s) { return x + s * (y - x); }
    }
}

namespace Unity.VisualScripting
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class InspectableAttribute : Attribute
    {
    }
}

namespace UnityEngine.Animations
{
    [Flags]
    public enum Axis
    {
        None = 0,
        X = 1,
        Y = 2,
        Z = 4
    }
}
