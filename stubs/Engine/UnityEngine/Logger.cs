// Stand-in for the engine's UnityEngine.Logger, ILogger and ILogHandler: a logger filters by level and passes each
// message to its handler (Debug's handler writes to standard output).
using System;

namespace UnityEngine
{
    public interface ILogHandler
    {
        void LogFormat(LogType logType, Object context, string format, params object[] args);
        void LogException(Exception exception, Object context);
    }

    public interface ILogger : ILogHandler
    {
        ILogHandler logHandler { get; set; }
        bool logEnabled { get; set; }
        LogType filterLogType { get; set; }
        bool IsLogTypeAllowed(LogType logType);
        void Log(LogType logType, object message);
        void Log(LogType logType, object message, Object context);
        void Log(object message);
        void LogWarning(string tag, object message);
        void LogError(string tag, object message);
        void LogException(Exception exception);
        void LogFormat(LogType logType, string format, params object[] args);
    }

    public class Logger : ILogger
    {
        public Logger(ILogHandler logHandler)
        {
            this.logHandler = logHandler;
            logEnabled = true;
            filterLogType = LogType.Log;
        }

        public ILogHandler logHandler { get; set; }
        public bool logEnabled { get; set; }
        public LogType filterLogType { get; set; }

        /// <summary>Errors, asserts and exceptions always pass; warnings and logs pass up to the filter level.</summary>
        public bool IsLogTypeAllowed(LogType logType)
        {
            if (!logEnabled) return false;
            if (logType == LogType.Exception) return true;
            if (filterLogType == LogType.Exception) return false;
            return logType <= filterLogType;
        }

        private static string text(object message) => message == null ? "Null" : message.ToString();

        public void Log(LogType logType, object message)
        {
            if (IsLogTypeAllowed(logType)) logHandler.LogFormat(logType, null, "{0}", text(message));
        }

        public void Log(LogType logType, object message, Object context)
        {
            if (IsLogTypeAllowed(logType)) logHandler.LogFormat(logType, context, "{0}", text(message));
        }

        public void Log(object message) => Log(LogType.Log, message);

        public void LogWarning(string tag, object message)
        {
            if (IsLogTypeAllowed(LogType.Warning)) logHandler.LogFormat(LogType.Warning, null, "{0}: {1}", tag, text(message));
        }

        public void LogError(string tag, object message)
        {
            if (IsLogTypeAllowed(LogType.Error)) logHandler.LogFormat(LogType.Error, null, "{0}: {1}", tag, text(message));
        }

        public void LogException(Exception exception) => LogException(exception, null);

        public void LogException(Exception exception, Object context)
        {
            if (logEnabled) logHandler.LogException(exception, context);
        }

        public void LogFormat(LogType logType, string format, params object[] args)
        {
            if (IsLogTypeAllowed(logType)) logHandler.LogFormat(logType, null, format, args);
        }

        public void LogFormat(LogType logType, Object context, string format, params object[] args)
        {
            if (IsLogTypeAllowed(logType)) logHandler.LogFormat(logType, context, format, args);
        }
    }
}
