using System.Text;

namespace garviNo.Cornerstone.Utility
{
    /// <summary>
    /// Holds five independent level flags; SetLogLevel keeps them cumulative, so every level at or
    /// above the threshold is on.
    /// </summary>
    public abstract class BaseLog
    {
        protected BaseLog()
        {}
        /// <summary>
        /// Shared log events.
        /// </summary>
        public static ILogEvents LogEvents { get; set; }
        /// <summary>
        /// Debug level logging options.
        /// </summary>
        public bool IsDebugEnabled { get; set; }
        /// <summary>
        /// Info level logging options.
        /// </summary>
        public bool IsInfoEnabled { get; set; }
        /// <summary>
        /// Warn level logging options.
        /// </summary>
        public bool IsWarnEnabled { get; set; }
        /// <summary>
        /// Error level logging options.
        /// </summary>
        public bool IsErrorEnabled { get; set; }
        /// <summary>
        /// Fatal ErrorBase logging options.
        /// </summary>
        public bool IsFatalEnabled { get; set; }

        /// <summary>
        /// Exception.ToString already includes inner exception text, so each inner exception
        /// appears again after its own separator. A null ex returns an empty string.
        /// </summary>
        protected string BuildExceptionMessage(System.Exception ex)
        {
            StringBuilder sbMessage = new StringBuilder();
            System.Exception localEx = ex;

            while (localEx != null)
            {
                sbMessage.Append(localEx.ToString());
                if (localEx.InnerException != null)
                {
                    sbMessage.Append("\n");
                    sbMessage.Append("Inner Exception:");
                    sbMessage.Append("\n");
                }
                localEx = localEx.InnerException;
            }

            return (sbMessage.ToString());
        }

        /// <summary>
        /// Get the current log level.
        /// </summary>
        /// <returns>
        /// The current log level as an integer.
        /// </returns>
        public virtual int GetLogLevel()
        {
            // The most verbose enabled flag wins, which matches the threshold when flags were set
            // through SetLogLevel. With all flags off this still reports Debug.
            if (IsDebugEnabled) { return (int)garviNo.Cornerstone.Utility.Log_Level.Debug; }
            if (IsInfoEnabled) { return (int)garviNo.Cornerstone.Utility.Log_Level.Info; }
            if (IsWarnEnabled) { return (int)garviNo.Cornerstone.Utility.Log_Level.Warn; }
            if (IsErrorEnabled) { return (int)garviNo.Cornerstone.Utility.Log_Level.Error; }
            if (IsFatalEnabled) { return (int)garviNo.Cornerstone.Utility.Log_Level.Fatal; }

            return (int)garviNo.Cornerstone.Utility.Log_Level.Debug;
        }

        /// <summary>
        /// Set the log level via the a given level
        /// </summary>
        /// <param name="level">
        /// the logger's level as an integer.
        /// </param>
        public virtual void SetLogLevel(int level)
        {
            // Despite its name, this variable only carries the value being written. All five
            // levels start on; each case then turns off the levels below the requested one.
            bool IsDebugOn = true;

            IsFatalEnabled = IsDebugOn;
            IsErrorEnabled = IsDebugOn;
            IsWarnEnabled = IsDebugOn;
            IsInfoEnabled = IsDebugOn;
            IsDebugEnabled = IsDebugOn;

            // An unrecognised level matches no case and leaves all five on, which is the same as
            // Debug.
            switch (level)
            {
                case (int)garviNo.Cornerstone.Utility.Log_Level.Debug:
                    break;
                case (int)garviNo.Cornerstone.Utility.Log_Level.Info:
                    IsDebugEnabled = false;
                    break;
                case (int)garviNo.Cornerstone.Utility.Log_Level.Warn:
                    IsDebugOn = false;
                    IsInfoEnabled = IsDebugOn;
                    IsDebugEnabled = IsDebugOn;
                    break;
                case (int)garviNo.Cornerstone.Utility.Log_Level.Error:
                    IsDebugOn = false;
                    IsWarnEnabled = IsDebugOn;
                    IsInfoEnabled = IsDebugOn;
                    IsDebugEnabled = IsDebugOn;
                    break;
                case (int)garviNo.Cornerstone.Utility.Log_Level.Fatal:
                    IsDebugOn = false;
                    IsErrorEnabled = IsDebugOn;
                    IsWarnEnabled = IsDebugOn;
                    IsInfoEnabled = IsDebugOn;
                    IsDebugEnabled = IsDebugOn;
                    break;
            }
        }

        /// <summary>
        /// Set the log level to the default level
        /// </summary>
        public virtual void SetDefaultLogLevel()
        {
            // The default is the most verbose level, with everything enabled.
            SetLogLevel((int)garviNo.Cornerstone.Utility.Log_Level.Debug);
        }

        /// <summary>
        /// Query if logging is enable for the given log level
        /// </summary>
        /// <param name="level">
        /// the logging level to query.
        /// </param>
        /// <returns>
        /// True if logging is enabled at the given level
        /// </returns>
        public virtual bool IsLogLevelEnabled(Log_Level level)
        {
            return IsLogLevelEnabled((int)level);
        }

        /// <summary>
        /// Query if logging is enable for the given log level
        /// </summary>
        /// <param name="level">
        /// the logger's level as an integer.
        /// </param>
        /// <returns>
        /// True if logging is enabled at the given level
        /// </returns>
        public virtual bool IsLogLevelEnabled(int level)
        {
            // Unknown integers report false rather than throwing.
            switch (level)
            {
                case (int)garviNo.Cornerstone.Utility.Log_Level.Debug:
                    return IsDebugEnabled;
                case (int)garviNo.Cornerstone.Utility.Log_Level.Info:
                    return IsInfoEnabled;
                case (int)garviNo.Cornerstone.Utility.Log_Level.Warn:
                    return IsWarnEnabled;
                case (int)garviNo.Cornerstone.Utility.Log_Level.Error:
                    return IsErrorEnabled;
                case (int)garviNo.Cornerstone.Utility.Log_Level.Fatal:
                    return IsFatalEnabled;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Query to determine if logging level is in Debug mode, which is recognized
        /// as the least restrictive level
        /// </summary>
        public virtual bool IsLogThresholdHigh
        {
            get
            {
                // This is true only while Debug itself is enabled, whatever the other flags say.
                return IsLogLevelEnabled((int)garviNo.Cornerstone.Utility.Log_Level.Debug);
            }
        }
    }
}
