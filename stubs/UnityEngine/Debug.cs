// Part of the headless stand-in for the Unity engine: Debug and its logger, writing to the console and keeping the errors.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Debug
    {
        // Not Unity API: every error and exception logged since the last Engine.Reset, and a switch for plain Log lines.
        public static readonly List<string> errors = new List<string>();
        public static bool quiet;
        public static bool isDebugBuild = false;
        public static readonly ILogger unityLogger = new Logger();

        private static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }

        public static void Log(object message)
        {
            if (!quiet)
            {
                Console.Out.WriteLine(Text(message));
            }
        }

        public static void Log(object message, Object context)
        {
            Log(message);
        }

        public static void LogWarning(object message)
        {
            Console.Out.WriteLine("Warning: " + Text(message));
        }

        public static void LogWarning(object message, Object context)
        {
            LogWarning(message);
        }

        public static void LogError(object message)
        {
            errors.Add(Text(message));
            Console.Out.WriteLine("Error: " + Text(message));
        }

        public static void LogError(object message, Object context)
        {
            LogError(message);
        }

        public static void LogException(Exception exception)
        {
            errors.Add(exception.GetType().Name + ": " + exception.Message);
            Console.Out.WriteLine("Error: " + exception);
        }

        public static void LogException(Exception exception, Object context)
        {
            LogException(exception);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Log(string.Format(format, args));
        }

        public static void LogFormat(Object context, string format, params object[] args)
        {
            Log(string.Format(format, args));
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            LogWarning(string.Format(format, args));
        }

        public static void LogWarningFormat(Object context, string format, params object[] args)
        {
            LogWarning(string.Format(format, args));
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            LogError(string.Format(format, args));
        }

        public static void LogErrorFormat(Object context, string format, params object[] args)
        {
            LogError(string.Format(format, args));
        }

        /// <summary>
        /// A failed Assert is recorded and printed as an error here, while Unity logs it with the
        /// Assert log type.
        /// </summary>
        public static void Assert(bool condition)
        {
            if (!condition)
            {
                LogError("Assertion failed");
            }
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition)
            {
                LogError(message);
            }
        }

        /// <summary>
        /// The draw calls do nothing here, while Unity shows the lines in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f)
        {
        }
    }

    /// <summary>
    /// Unity's ILogger has many more members, such as LogError, LogWarning, logEnabled and
    /// filterLogType; this one has only Log with a tag.
    /// </summary>
    public interface ILogger
    {
        void Log(string tag, object message);
    }

    public class Logger : ILogger
    {
        public void Log(string tag, object message)
        {
            Debug.Log(tag + ": " + message);
        }
    }
}
