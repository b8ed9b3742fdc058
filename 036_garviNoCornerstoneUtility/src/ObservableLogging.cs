using System;
using System.Diagnostics;
using System.Collections.ObjectModel;
using System.Windows.Threading;

namespace garviNo.Cornerstone.Utility
{
    /// <summary>
    /// a log manager which creates a log that will call a CollectionChanged event 
    /// the event is processed by subscribers in a WPF-friendly way because the calls
    /// are marshalled through the WPF dispatcher object.
    /// </summary>
    public class ObservableLogManager : BaseLogManager<ObservableLog>, ILogManager
    {
        public ObservableLogManager() {}

        public bool IsRemoteLoggingEnabled { get; set; }

        #region ILogManager members
        /// <summary>
        /// Get the logger by its logging source/tag
        /// </summary>
        /// <param name="loggingSource">
        /// a System.Type for the logging source.
        /// </param>
        public ILog GetLogger(Type loggingSource)
        {
            // Keyed by Type.ToString(), so the full type name is the dictionary key.
            return GetLogger(loggingSource.ToString());
        }

        /// <summary>
        /// Get the logger by its logging source/tag
        /// </summary>
        /// <param name="loggingSource">
        /// a string for the logging source.
        /// </param>
        public ILog GetLogger(string loggingSource)
        {
            // Creates a log on first request and returns the same instance afterwards. A new log
            // starts at Debug even after an earlier SetLoggingThreshold call.
            if (!Logs.ContainsKey(loggingSource))
            {
                Logs.Add(loggingSource, new ObservableLog(loggingSource) );
            }

            return Logs[loggingSource];
        }
        #endregion
    }

    /// <summary>
    /// a log which shows collectionchanged events.  
    /// </summary>
    public class ObservableLog : BaseLog, ILog
    {
        ObservableCollection<string> entries = new ObservableCollection<string>();

        /// <summary>
        /// Static, so one dispatcher is shared by every ObservableLog.
        /// </summary>
        static Dispatcher viewDispatcher;

        /// <summary>
        /// loggingSource is not stored; the constructor only sets the default level.
        /// </summary>
        public ObservableLog(string loggingSource)
        {
            SetDefaultLogLevel();
        }

        public ObservableCollection<string> Entries
        {
            get
            {
                return entries;
            }
        }

        /// <summary>
        /// for WPF projects where the log viewing is done in the main thread,
        /// savvy users can set the static ViewDispatcher.  This eliminates the need
        /// for this class to marshal log calls through the ViewDispatcher's thread.
        /// 
        /// Overriders beware - this is a static variable, so it is global to all users,
        /// and all Log objects.
        /// </summary>
        public static Dispatcher ViewDispatcher
        {
            get
            {
                return viewDispatcher;
            }

            set
            {
                viewDispatcher = value;
            }
        }

        void Log(string message)
        {
            // With a dispatcher the insert is queued asynchronously, so Entries shows the message
            // only later. Without one the insert runs on the caller's thread, which must own any
            // bound view.
            if (ViewDispatcher != null)
            {
                ViewDispatcher.BeginInvoke(new System.Action(() =>
                {
                    // The newest entry always sits at index 0. Nothing here ever removes entries.
                    entries.Insert(0, message);
                } ), null);
            }
            else
            {
                entries.Insert( 0, message );
            }
        }

        #region ILog members
        public void Debug(string message)
        {
            if (IsDebugEnabled)
            {
                Log(message);
            }
        }

        public void Debug(string message, System.Exception ex)
        {
            if (IsDebugEnabled)
            {
                // A null ex throws here, but only when this level is enabled.
                Log(message + " " + ex.ToString());
            }
        }

        public void Info(string message)
        {
            if (IsInfoEnabled)
            {
                Log(message);
            }
        }

        public void Info(string message, System.Exception ex)
        {
            if(IsInfoEnabled)
            {
                Log(message + " " + ex.ToString());
            }
        }

        public void Warn(string message)
        {
            if (IsWarnEnabled)
            {
                Log(message);
            }
        }

        public void Warn(string message, System.Exception ex)
        {
            if(IsWarnEnabled)
            {
                Log(message + " " + ex.ToString());
            }
        }

        public void Error(string message)
        {
            if (IsErrorEnabled)
            {
                Log(message);
            }
        }

        public void Error(string message, System.Exception ex)
        {
            if(IsErrorEnabled)
            {
                Log(message + " " + ex.ToString());
            }
        }

        public void Fatal(string message)
        {
            if (IsFatalEnabled)
            {
                Log(message);
            }
        }

        public void Fatal(string message, System.Exception ex)
        {
            if(IsFatalEnabled)
            {
                Log(message + " " + ex.ToString());
            }
        }
        #endregion
    }
}
