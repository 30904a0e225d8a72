// Stand-in for UnityEngine's Gizmos, Hash128, ColorUtility, Profiler, CrashReportHandler and PlayerLoop.PreUpdate (Unity engine).
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawSphere(Vector3 center, float radius)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }

    [Serializable]
    public struct Hash128 : IEquatable<Hash128>
    {
        [SerializeField] private ulong u64_0;
        [SerializeField] private ulong u64_1;

        public Hash128(ulong u64_0, ulong u64_1)
        {
            this.u64_0 = u64_0;
            this.u64_1 = u64_1;
        }

        public static Hash128 Compute(float val) { return FromBytes(BitConverter.GetBytes(val)); }

        private static Hash128 FromBytes(byte[] data)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] digest = md5.ComputeHash(data);
                return new Hash128(BitConverter.ToUInt64(digest, 0), BitConverter.ToUInt64(digest, 8));
            }
        }

        public override string ToString()
        {
            return u64_0.ToString("x16", CultureInfo.InvariantCulture) + u64_1.ToString("x16", CultureInfo.InvariantCulture);
        }

        public bool Equals(Hash128 other) { return u64_0 == other.u64_0 && u64_1 == other.u64_1; }
        public override bool Equals(object obj) { return obj is Hash128 h && Equals(h); }
        public override int GetHashCode() { return u64_0.GetHashCode() ^ u64_1.GetHashCode(); }
    }

    public static class ColorUtility
    {
        private static string Hex(float channel)
        {
            return ((byte)Math.Round(Mathf.Clamp01(channel) * 255f)).ToString("X2", CultureInfo.InvariantCulture);
        }

        public static string ToHtmlStringRGB(Color color)
        {
            return Hex(color.r) + Hex(color.g) + Hex(color.b);
        }

        public static string ToHtmlStringRGBA(Color color)
        {
            return Hex(color.r) + Hex(color.g) + Hex(color.b) + Hex(color.a);
        }

        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = new Color(0f, 0f, 0f, 1f);
            if (string.IsNullOrEmpty(htmlString))
            {
                return false;
            }
            if (htmlString[0] != '#')
            {
                Color named;
                if (TryNamed(htmlString.ToLowerInvariant(), out named))
                {
                    color = named;
                    return true;
                }
                return false;
            }
            string hex = htmlString.Substring(1);
            if (hex.Length == 3 || hex.Length == 4)
            {
                StringBuilder expanded = new StringBuilder();
                foreach (char c in hex)
                {
                    expanded.Append(c).Append(c);
                }
                hex = expanded.ToString();
            }
            if (hex.Length != 6 && hex.Length != 8)
            {
                return false;
            }
            uint value;
            if (!uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
            {
                return false;
            }
            if (hex.Length == 6)
            {
                value = (value << 8) | 0xFFu;
            }
            color = new Color32((byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value);
            return true;
        }

        private static bool TryNamed(string name, out Color color)
        {
            switch (name)
            {
                case "red": color = Color.red; return true;
                case "green": color = Color.green; return true;
                case "blue": color = Color.blue; return true;
                case "white": color = Color.white; return true;
                case "black": color = Color.black; return true;
                case "yellow": color = Color.yellow; return true;
                case "cyan": color = Color.cyan; return true;
                case "magenta": color = Color.magenta; return true;
                case "grey":
                case "gray": color = Color.gray; return true;
                case "clear": color = Color.clear; return true;
                default: color = Color.black; return false;
            }
        }
    }
}

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static void BeginSample(string name)
        {
        }

        public static void EndSample()
        {
        }
    }
}

namespace UnityEngine.CrashReportHandler
{
    public static class CrashReportHandler
    {
        public static bool enableCaptureExceptions { get; set; } = true;
    }
}

namespace UnityEngine.PlayerLoop
{
    public struct PreUpdate
    {
    }
}
