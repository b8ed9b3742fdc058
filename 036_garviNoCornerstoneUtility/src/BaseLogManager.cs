using System.Collections.Generic;

namespace garviNo.Cornerstone.Utility
{
    public abstract class BaseLogManager<TLog> where TLog: ILog
    {
        /// <summary>
        /// Keyed by logging source. The dictionary is public and has no locking of its own.
        /// </summary>
        public Dictionary<string, TLog> Logs = new Dictionary<string,TLog>();

        protected BaseLogManager()
        {}

        /// <summary>
        /// Set the log level for each contained log
        /// </summary>
        /// <param name="level">
        /// the log level.
        /// </param>
        public virtual void SetLoggingThreshold(int level)
        {
            // Affects only the logs present now; logs created later start at their own default
            // level.
            foreach (TLog log in Logs.Values)
            {
                log.SetLogLevel(level);
            }
        }
    }
}
