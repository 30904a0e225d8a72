// Stand-in for UnityEngine's Debug and LogType (Unity engine): log lines to standard output, raising Application.logMessageReceived.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Debug
    {
        [ThreadStatic] private static bool s_InHandler;

        public static void Log(object message)
        {
            Write(LogType.Log, Format(message), null);
        }

        public static void Log(object message, Object context)
        {
            Write(LogType.Log, Format(message), null);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Write(LogType.Log, SafeFormat(format, args), null);
        }

        public static void LogFormat(Object context, string format, params object[] args)
        {
            Write(LogType.Log, SafeFormat(format, args), null);
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, Format(message), null);
        }

        public static void LogWarning(object message, Object context)
        {
            Write(LogType.Warning, Format(message), null);
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            Write(LogType.Warning, SafeFormat(format, args), null);
        }

        public static void LogWarningFormat(Object context, string format, params object[] args)
        {
            Write(LogType.Warning, SafeFormat(format, args), null);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, Format(message), null);
        }

        public static void LogError(object message, Object context)
        {
            Write(LogType.Error, Format(message), null);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            Write(LogType.Error, SafeFormat(format, args), null);
        }

        public static void LogErrorFormat(Object context, string format, params object[] args)
        {
            Write(LogType.Error, SafeFormat(format, args), null);
        }

        public static void LogException(Exception exception)
        {
            LogException(exception, null);
        }

        public static void LogException(Exception exception, Object context)
        {
            if (exception == null)
            {
                Write(LogType.Exception, "Null exception", null);
                return;
            }
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.ToString());
        }

        public static void Assert(bool condition)
        {
            if (!condition)
            {
                Write(LogType.Assert, "Assertion failed", null);
            }
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition)
            {
                Write(LogType.Assert, Format(message), null);
            }
        }

        public static void Assert(bool condition, string message)
        {
            if (!condition)
            {
                Write(LogType.Assert, message, null);
            }
        }

        public static void Assert(bool condition, object message, Object context)
        {
            Assert(condition, message);
        }

        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f, bool depthTest = true)
        {
        }

        private static string Format(object message)
        {
            if (message == null)
            {
                return "Null";
            }
            Object unityObject = message as Object;
            if ((object)unityObject != null && unityObject == null)
            {
                return "null";
            }
            return message.ToString();
        }

        private static string SafeFormat(string format, object[] args)
        {
            if (format == null)
            {
                return "Null";
            }
            if (args == null || args.Length == 0)
            {
                return format;
            }
            try
            {
                return string.Format(format, args);
            }
            catch (FormatException)
            {
                return format;
            }
        }

        private static readonly bool s_FullStacks = Environment.GetEnvironmentVariable("TERRASCAPE_LOG_STACKS") == "1";

        /// <summary>The console shows where an exception came from; the whole trace with TERRASCAPE_LOG_STACKS=1.</summary>
        private static string Shown(string stackTrace)
        {
            if (s_FullStacks)
            {
                return stackTrace;
            }
            foreach (string line in stackTrace.Split('\n'))
            {
                if (line.TrimStart().StartsWith("at "))
                {
                    return line.TrimEnd();
                }
            }
            return string.Empty;
        }

        private static void Write(LogType type, string message, string stackTrace)
        {
            string prefix;
            switch (type)
            {
                case LogType.Error:
                    prefix = "[Error] ";
                    break;
                case LogType.Assert:
                    prefix = "[Assert] ";
                    break;
                case LogType.Warning:
                    prefix = "[Warning] ";
                    break;
                case LogType.Exception:
                    prefix = "[Exception] ";
                    break;
                default:
                    prefix = "[Log] ";
                    break;
            }
            Console.Out.WriteLine(prefix + message + (stackTrace != null ? Environment.NewLine + Shown(stackTrace) : string.Empty));
            if (s_InHandler)
            {
                return;
            }
            s_InHandler = true;
            try
            {
                Application.RaiseLog(message, stackTrace ?? string.Empty, type);
            }
            finally
            {
                s_InHandler = false;
            }
        }
    }
}
