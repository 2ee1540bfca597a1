// Stand-in for Unity's Debug: writes to the console and raises Application.logMessageReceived; draws nothing.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>
        /// Settable here and true by default; in Unity it is read-only and tells whether the build
        /// is a development build.
        /// </summary>
        public static bool isDebugBuild { get; set; } = true;

        public static bool developerConsoleVisible { get; set; }

        public static ILogger unityLogger { get; } = new Logger();

        public static void Log(object message)
        {
            Write(LogType.Log, message, null);
        }

        /// <summary>
        /// The context object is ignored here, as in every overload that takes one; Unity keeps it
        /// with the log entry so the Editor console can highlight that object.
        /// </summary>
        public static void Log(object message, Object context)
        {
            Write(LogType.Log, message, null);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Write(LogType.Log, string.Format(format, args), null);
        }

        public static void LogFormat(Object context, string format, params object[] args)
        {
            Write(LogType.Log, string.Format(format, args), null);
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message, null);
        }

        public static void LogWarning(object message, Object context)
        {
            Write(LogType.Warning, message, null);
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            Write(LogType.Warning, string.Format(format, args), null);
        }

        public static void LogWarningFormat(Object context, string format, params object[] args)
        {
            Write(LogType.Warning, string.Format(format, args), null);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message, null);
        }

        public static void LogError(object message, Object context)
        {
            Write(LogType.Error, message, null);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            Write(LogType.Error, string.Format(format, args), null);
        }

        public static void LogErrorFormat(Object context, string format, params object[] args)
        {
            Write(LogType.Error, string.Format(format, args), null);
        }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace);
        }

        public static void LogException(Exception exception, Object context)
        {
            LogException(exception);
        }

        public static void LogAssertion(object message)
        {
            Write(LogType.Assert, message, null);
        }

        public static void Assert(bool condition)
        {
            if (!condition)
                Write(LogType.Assert, "Assertion failed", null);
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition)
                Write(LogType.Assert, message, null);
        }

        public static void Assert(bool condition, object message, Object context)
        {
            Assert(condition, message);
        }

        public static void AssertFormat(bool condition, string format, params object[] args)
        {
            if (!condition)
                Write(LogType.Assert, string.Format(format, args), null);
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f, bool depthTest = true)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0f, bool depthTest = true)
        {
        }

        /// <summary>
        /// Does nothing in this stub; in Unity it pauses the Editor.
        /// </summary>
        public static void Break()
        {
        }

        public static void ClearDeveloperConsole()
        {
        }

        static readonly object consoleLock = new object();

        internal static void Write(LogType type, object message, string stackTrace)
        {
            string text = message == null ? "Null" : message.ToString();
            stackTrace = stackTrace ?? "";
            lock (consoleLock)
            {
                var writer = type == LogType.Log ? Console.Out : Console.Error;
                writer.WriteLine(type == LogType.Log ? text : type + ": " + text);
                if (type == LogType.Exception && stackTrace.Length > 0)
                    writer.WriteLine(stackTrace);
            }
            Application.RaiseLog(text, stackTrace, type);
        }
    }

    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public interface ILogger
    {
        bool logEnabled { get; set; }

        LogType filterLogType { get; set; }

        void Log(object message);

        void Log(LogType logType, object message);

        void LogError(string tag, object message);

        void LogException(Exception exception);
    }

    public class Logger : ILogger
    {
        public bool logEnabled { get; set; } = true;

        public LogType filterLogType { get; set; } = LogType.Log;

        public void Log(object message)
        {
            Log(LogType.Log, message);
        }

        public void Log(LogType logType, object message)
        {
            // An Exception-type message passed here is dropped under the default filter, because
            // Exception sorts after Log in the enum; Unity's Logger lets Exception through
            // whenever logging is enabled.
            if (logEnabled && logType <= filterLogType)
                Debug.Write(logType, message, null);
        }

        public void LogError(string tag, object message)
        {
            Log(LogType.Error, tag + ": " + message);
        }

        public void LogException(Exception exception)
        {
            if (logEnabled)
                Debug.LogException(exception);
        }
    }

    public class UnityException : Exception
    {
        public UnityException()
        {
        }

        public UnityException(string message) : base(message)
        {
        }

        public UnityException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException()
        {
        }

        public MissingReferenceException(string message) : base(message)
        {
        }
    }

    public class MissingComponentException : Exception
    {
        public MissingComponentException(string message) : base(message)
        {
        }
    }

    public class UnassignedReferenceException : Exception
    {
        public UnassignedReferenceException(string message) : base(message)
        {
        }
    }
}
