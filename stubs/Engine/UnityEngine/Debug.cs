// Stand-in for the engine's UnityEngine.Debug and LogType: messages go to standard output with their level and are
// passed on to Application.logMessageReceived. Drawing helpers draw nothing (there is no scene view).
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
        private static readonly Logger s_Logger = new Logger(new DebugLogHandler());

        public static ILogger unityLogger => s_Logger;

        public static void Log(object message) => s_Logger.Log(LogType.Log, message);
        public static void Log(object message, Object context) => s_Logger.Log(LogType.Log, message, context);
        public static void LogWarning(object message) => s_Logger.Log(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => s_Logger.Log(LogType.Warning, message, context);
        public static void LogError(object message) => s_Logger.Log(LogType.Error, message);
        public static void LogError(object message, Object context) => s_Logger.Log(LogType.Error, message, context);
        public static void LogException(Exception exception) => s_Logger.LogException(exception, null);
        public static void LogException(Exception exception, Object context) => s_Logger.LogException(exception, context);
        public static void LogFormat(string format, params object[] args) => s_Logger.LogFormat(LogType.Log, format, args);
        public static void LogWarningFormat(string format, params object[] args) => s_Logger.LogFormat(LogType.Warning, format, args);
        public static void LogErrorFormat(string format, params object[] args) => s_Logger.LogFormat(LogType.Error, format, args);

        public static void Assert(bool condition)
        {
            if (!condition) s_Logger.Log(LogType.Assert, "Assertion failed");
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition) s_Logger.Log(LogType.Assert, message);
        }

        /// <summary>
        /// The draw methods have empty bodies in this stub; Unity draws these lines in the Scene
        /// view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }

        /// <summary>
        /// Fixed at true in this stub; in Unity it is true only in the Editor and in development
        /// builds.
        /// </summary>
        public static bool isDebugBuild => true;
    }

    /// <summary>The default log handler: one line per message on standard output, then the application's log event.</summary>
    internal sealed class DebugLogHandler : ILogHandler
    {
        private static readonly object s_Lock = new object();

        public void LogFormat(LogType logType, Object context, string format, params object[] args)
        {
            string message = args == null || args.Length == 0 ? format : string.Format(format, args);
            // Log and Warning messages get an empty stack trace here, so logMessageReceived
            // handlers see none for them; Unity by default passes a script stack trace for these
            // levels as well.
            string stackTrace = logType == LogType.Log || logType == LogType.Warning ? "" : Environment.StackTrace;
            write(logType, message, stackTrace);
        }

        public void LogException(Exception exception, Object context)
        {
            if (exception == null) return;
            write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
        }

        private static void write(LogType logType, string message, string stackTrace)
        {
            lock (s_Lock)
            {
                Console.Out.WriteLine("[" + logType + "] " + message);
                if (logType == LogType.Exception && stackTrace.Length > 0) Console.Out.WriteLine(stackTrace);
                Console.Out.Flush();
            }
            Application.raiseLogMessageReceived(message, stackTrace, logType);
        }
    }
}
