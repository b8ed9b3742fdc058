/*
 * Defines a leveled logger with five levels: debug, info, warn, error and fatal. Each level has a
 * settable enabled flag, a call that takes a message, and a call that takes a message plus an
 * exception. The current level can be read or set as an int and reset to a default. Whether a
 * level is enabled can be tested with either a Log_Level or an int.
 */
using System;

namespace garviNo.Cornerstone.Utility
{
    /// <summary>
    /// A logger handed out by ILogManager; levels are plain ints (see Log_Level).
    /// </summary>
    public interface ILog
    {
        bool IsDebugEnabled { get; set; }

        bool IsInfoEnabled { get; set; }

        bool IsWarnEnabled { get; set; }

        bool IsErrorEnabled { get; set; }

        bool IsFatalEnabled { get; set; }

        bool IsLogThresholdHigh { get; }

        int GetLogLevel();

        void SetLogLevel(int level);

        void SetDefaultLogLevel();

        bool IsLogLevelEnabled(Log_Level level);

        bool IsLogLevelEnabled(int level);

        void Debug(string message);

        void Debug(string message, Exception ex);

        void Info(string message);

        void Info(string message, Exception ex);

        void Warn(string message);

        void Warn(string message, Exception ex);

        void Error(string message);

        void Error(string message, Exception ex);

        void Fatal(string message);

        void Fatal(string message, Exception ex);
    }
}
