// Stand-in for UnityEngine's Time (Unity engine): frame time kept by the frame loop.
using System;

namespace UnityEngine
{
    public static class Time
    {
        private static float s_TimeScale = 1f;
        private static float s_FixedDeltaTime = 0.02f;
        internal static bool s_InFixedStep;

        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float fixedTime { get; internal set; }
        public static float fixedUnscaledTime { get; internal set; }
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        internal static float FrameDeltaTime { get; set; }
        internal static float FrameUnscaledDeltaTime { get; set; }

        public static float deltaTime
        {
            get { return s_InFixedStep ? s_FixedDeltaTime : FrameDeltaTime; }
        }

        public static float unscaledDeltaTime
        {
            get { return s_InFixedStep ? s_FixedDeltaTime : FrameUnscaledDeltaTime; }
        }

        public static float fixedDeltaTime
        {
            get { return s_FixedDeltaTime; }
            set { s_FixedDeltaTime = Math.Max(0.0001f, value); }
        }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set
            {
                if (value < 0f)
                {
                    Debug.LogError("Time.timeScale can't be negative");
                    return;
                }
                s_TimeScale = value;
            }
        }

        internal static void ResetAll()
        {
            s_TimeScale = 1f;
            s_FixedDeltaTime = 0.02f;
            s_InFixedStep = false;
            time = 0f;
            unscaledTime = 0f;
            realtimeSinceStartup = 0f;
            frameCount = 0;
            fixedTime = 0f;
            fixedUnscaledTime = 0f;
            FrameDeltaTime = 0f;
            FrameUnscaledDeltaTime = 0f;
            maximumDeltaTime = 0.3333333f;
        }
    }
}
