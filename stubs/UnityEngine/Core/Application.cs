// Stand-in for UnityEngine's Application and RuntimePlatform (Unity engine): paths, version, focus, quit and log events.
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        WindowsPlayer = 2,
        LinuxPlayer = 13
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        internal static bool s_QuitRequested;

        public static event LogCallback logMessageReceived;
        public static event Action quitting;

        public static string persistentDataPath
        {
            get
            {
                string configured = Environment.GetEnvironmentVariable("TERRASCAPE_DATA");
                string path = !string.IsNullOrEmpty(configured)
                    ? configured
                    : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".terrascape");
                path = Path.GetFullPath(path);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string dataPath
        {
            get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); }
        }

        public static string streamingAssetsPath
        {
            get { return Path.Combine(dataPath, "StreamingAssets"); }
        }

        public static string version
        {
            get
            {
                string configured = Environment.GetEnvironmentVariable("TERRASCAPE_VERSION");
                return string.IsNullOrEmpty(configured) ? "1.0.0" : configured;
            }
        }

        public static RuntimePlatform platform
        {
            get
            {
                if (OperatingSystem.IsWindows())
                {
                    return RuntimePlatform.WindowsPlayer;
                }
                return OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
            }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static bool isFocused { get; internal set; } = true;

        public static int targetFrameRate { get; set; } = -1;

        public static string lastOpenedURL { get; private set; }

        public static bool isQuitRequested
        {
            get { return s_QuitRequested; }
        }

        public static SystemLanguage systemLanguage
        {
            get
            {
                string language = CultureInfo.CurrentUICulture.EnglishName;
                int cut = language.IndexOfAny(new[] { ' ', '(' });
                if (cut > 0)
                {
                    language = language.Substring(0, cut);
                }
                SystemLanguage result;
                if (Enum.TryParse(language, true, out result))
                {
                    return result;
                }
                Enum.TryParse("English", out result);
                return result;
            }
        }

        public static void Quit()
        {
            s_QuitRequested = true;
        }

        public static void OpenURL(string url)
        {
            lastOpenedURL = url;
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            LogCallback handler = logMessageReceived;
            if (handler == null)
            {
                return;
            }
            if (EngineLoop.IsMainThread)
            {
                SafeCall(handler, condition, stackTrace, type);
            }
            else
            {
                EngineLoop.PostToMainThread(() => SafeCall(handler, condition, stackTrace, type));
            }
        }

        private static void SafeCall(LogCallback handler, string condition, string stackTrace, LogType type)
        {
            try
            {
                handler(condition, stackTrace, type);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("[Exception] in a log handler: " + e);
            }
        }

        internal static void RaiseQuitting()
        {
            Action handler = quitting;
            if (handler != null)
            {
                handler();
            }
        }

        internal static void ResetAll()
        {
            s_QuitRequested = false;
            isFocused = true;
            lastOpenedURL = null;
            targetFrameRate = -1;
        }
    }
}
