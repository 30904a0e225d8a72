// Stand-in for UnityEngine's Screen, Resolution, Cursor, QualitySettings and SystemInfo (Unity engine): display settings kept as values.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Resolution : IEquatable<Resolution>
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public bool Equals(Resolution other)
        {
            return width == other.width && height == other.height && refreshRate == other.refreshRate;
        }

        public override bool Equals(object obj) { return obj is Resolution r && Equals(r); }
        public override int GetHashCode() { return (width * 397 ^ height) * 397 ^ refreshRate; }
        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }

    public static class Screen
    {
        private static int s_Width = 1920;
        private static int s_Height = 1080;
        private static FullScreenMode s_Mode = FullScreenMode.FullScreenWindow;

        public static int width { get { return s_Width; } }
        public static int height { get { return s_Height; } }

        public static Resolution currentResolution
        {
            get { return new Resolution { width = 1920, height = 1080, refreshRate = 60 }; }
        }

        public static Resolution[] resolutions
        {
            get
            {
                int[,] sizes = { { 1280, 720 }, { 1366, 768 }, { 1600, 900 }, { 1920, 1080 } };
                List<Resolution> list = new List<Resolution>();
                for (int i = 0; i < sizes.GetLength(0); i++)
                {
                    list.Add(new Resolution { width = sizes[i, 0], height = sizes[i, 1], refreshRate = 60 });
                }
                return list.ToArray();
            }
        }

        public static FullScreenMode fullScreenMode
        {
            get { return s_Mode; }
            set { s_Mode = value; }
        }

        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode)
        {
            s_Width = Math.Max(1, width);
            s_Height = Math.Max(1, height);
            s_Mode = fullscreenMode;
        }
    }

    public enum CursorMode
    {
        Auto = 0,
        ForceSoftware = 1
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; } = CursorLockMode.None;

        internal static Texture2D texture { get; private set; }
        internal static Vector2 hotspot { get; private set; }

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            Cursor.texture = texture;
            Cursor.hotspot = hotspot;
        }
    }

    public static class QualitySettings
    {
        private static int s_Level = 2;

        public static string[] names
        {
            get { return new[] { "Low", "Medium", "High", "Ultra" }; }
        }

        public static int vSyncCount { get; set; } = 1;

        public static int GetQualityLevel()
        {
            return s_Level;
        }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            s_Level = Mathf.Clamp(index, 0, names.Length - 1);
        }
    }

    public static class SystemInfo
    {
        public static string deviceName
        {
            get { return Environment.MachineName; }
        }
    }
}
