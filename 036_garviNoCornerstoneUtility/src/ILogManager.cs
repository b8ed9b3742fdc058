/*
 * Hands out loggers by type or by name, switches remote logging and sets a numeric threshold.
 */
using System;

namespace garviNo.Cornerstone.Utility
{
    public interface ILogManager
    {
        bool IsRemoteLoggingEnabled { get; set; }

        ILog GetLogger(Type loggingSource);

        ILog GetLogger(string loggingSource);

        void SetLoggingThreshold(int level);
    }
}
