/*
 * Adapts log4net to the Cornerstone ILogManager and ILog interfaces. LogManagerWrapper loads
 * log4net's XML configuration once in its static constructor and keeps one LogWrapper per source
 * name in the inherited Logs dictionary. It maps integer thresholds 0–4 onto log4net root levels
 * Debug through Fatal. Each LogWrapper copies its enabled flags from its log4net logger and checks
 * those flags before forwarding a message. Error and Fatal also write the message to the console
 * and raise the error-logged event.
 */
using System;
using garviNo.Cornerstone.Utility;

namespace garviNo.Cornerstone.Log4NetWrapper
{
	public class LogManagerWrapper : BaseLogManager<LogWrapper>, ILogManager
	{
		#region Constructors

		public LogManagerWrapper ()
		{
		}

		static LogManagerWrapper ()
		{
			// The static constructor runs before any instance is created, so the configuration is
			// loaded before the first LogWrapper copies its enabled flags.
			log4net.Config.XmlConfigurator.Configure ();
		}

		#endregion

		#region Methods

		public bool IsRemoteLoggingEnabled { get; set; }

		public ILog GetLogger (System.Type loggingSource)
		{
			// The type's ToString text becomes the key, so this overload shares its cached logger
			// with the string overload called with that same text.
			return GetLogger (loggingSource.ToString ());
		}

		/// <summary>
		/// Repeated calls with the same name return the same instance, which is what lets
		/// SetLoggingThreshold reach every logger handed out.
		/// </summary>
		public ILog GetLogger (string loggingSource)
		{
			// Create the log if it doesn't exist
			if (!Logs.ContainsKey (loggingSource))
				Logs.Add (loggingSource, new LogWrapper (loggingSource));

			return Logs [loggingSource];
		}

		public override void SetLoggingThreshold (int level)
		{
			// Values outside 0–4 leave the root level unchanged, but they are still passed to each
			// wrapper's SetLogLevel below. For example, level 2 sets the root to Warn.
			switch (level) {
			case 0:
				((log4net.Repository.Hierarchy.Hierarchy)log4net.LogManager.GetRepository ()).Root.Level = log4net.Core.Level.Debug;
				break;

			case 1:
				((log4net.Repository.Hierarchy.Hierarchy)log4net.LogManager.GetRepository ()).Root.Level = log4net.Core.Level.Info;
				break;

			case 2:
				((log4net.Repository.Hierarchy.Hierarchy)log4net.LogManager.GetRepository ()).Root.Level = log4net.Core.Level.Warn;
				break;

			case 3:
				((log4net.Repository.Hierarchy.Hierarchy)log4net.LogManager.GetRepository ()).Root.Level = log4net.Core.Level.Error;
				break;

			case 4:
				((log4net.Repository.Hierarchy.Hierarchy)log4net.LogManager.GetRepository ()).Root.Level = log4net.Core.Level.Fatal;
				break;
			}

			// Dynamically set the logging levels for individual loggers
			foreach (var log in Logs.Values) {
				log.SetLogLevel (level);
			}

			// Finally, dynamically configure the loggers by refreshing the config
			((log4net.Repository.Hierarchy.Hierarchy)log4net.LogManager.GetRepository ()).RaiseConfigurationChanged (
				EventArgs.Empty);
		}

		#endregion
	}

	/// <summary>
	/// Logger based off of log4net.
	/// Note that this class needs the XmlConfigurator to be run in order to work.
	/// The logger doesn't actually change the log4netLog value after it is set in 
	/// the constructor. If for some reason the XmlConfigurator isn't run, the Logger will still work, but 
	/// it won't actually log anything.
	/// </summary>
	public class LogWrapper : BaseLog, ILog
	{
		#region Fields

		/// <summary>
		/// Assigned only in the constructors.
		/// </summary>
		private log4net.ILog log4netLog;

		#endregion

		#region Constructors

		public LogWrapper (System.Type loggingSource)
		{
			log4netLog = log4net.LogManager.GetLogger (loggingSource);

			SetDefaultLogLevel ();
		}

		public LogWrapper (string loggingSource)
		{
			log4netLog = log4net.LogManager.GetLogger (loggingSource);

			SetDefaultLogLevel ();
		}
		#endregion

		#region Methods

		public override void SetDefaultLogLevel ()
		{
			// This is a snapshot taken at construction. Later log4net configuration changes are
			// not seen until these flags are set again.
			IsDebugEnabled = log4netLog.IsDebugEnabled;
			IsInfoEnabled = log4netLog.IsInfoEnabled;
			IsWarnEnabled = log4netLog.IsWarnEnabled;
			IsErrorEnabled = log4netLog.IsErrorEnabled;
			IsFatalEnabled = log4netLog.IsFatalEnabled;
		}

		public void Debug (string message)
		{
			if (IsDebugEnabled) {
				log4netLog.Debug (message);
			}
		}

		public void Debug (string message, Exception ex)
		{
			if (IsDebugEnabled) {
				// The exception details from the base class's BuildExceptionMessage follow the
				// message on a new line.
				log4netLog.Debug (message + "\n" + BuildExceptionMessage (ex));
			}
		}

		public void Info (string message)
		{
			if (IsInfoEnabled) {
				log4netLog.Info (message);
			}
		}

		public void Info (string message, Exception ex)
		{
			if (IsInfoEnabled) {
				log4netLog.Info (message + "\n" + BuildExceptionMessage (ex));
			}
		}

		public void Warn (string message)
		{
			if (IsWarnEnabled) {
				log4netLog.Warn (message);
			}
		}

		public void Warn (string message, Exception ex)
		{
			if (IsWarnEnabled) {
				log4netLog.Warn (message + "\n" + BuildExceptionMessage (ex));
			}
		}

		public void Error (string message)
		{
			// A synthetic ApplicationException carrying the message is passed on, so the exception
			// text and the error-logged event still have an exception to work with.
			Error (message, new ApplicationException (message));
		}

		public void Error (string message, Exception ex)
		{
		    // The outer try keeps a failure inside logging from reaching the caller. The failure
		    // is reported on the console instead.
		    try
		    {
		        if (IsErrorEnabled)
		        {
		            string messageToLog = message + "\n" + BuildExceptionMessage(ex);

		            // Display console message
		            Console.Out.WriteLine(messageToLog);

		            // Log it
		            log4netLog.Error(messageToLog);
		            
		            if (LogEvents != null)
		            {
		                // The message is already logged at this point, so a failing event handler
		                // is only reported and does not trigger the outer catch.
		                try
		                {
		                    LogEvents.RaiseErrorLogged(ex);
		                }
		                catch (Exception ex2)
		                {
		                    Console.Out.WriteLine("Error raising error logged event: " + ex2);
		                }
		            }
		        }
		    }
		    catch (Exception ex3)
		    {
                Console.Out.WriteLine("Failed to log [" + message + ex.Message + "] due to : " + ex3.Message);
		    }
		}

		public void Fatal (string message)
		{
			Fatal (message, new ApplicationException (message));
		}

		/// <summary>
		/// Unlike Error, Fatal has no outer try, so a console or log4net failure propagates to the
		/// caller.
		/// </summary>
		public void Fatal (string message, Exception ex)
		{
			if (IsFatalEnabled) {
				string messageToLog = message + "\n" + BuildExceptionMessage (ex);

				// Display console message
				Console.Out.WriteLine (messageToLog);

				// Log it
				log4netLog.Fatal (messageToLog);

				// so we can trigger and alert if needed
				if (LogEvents != null) {
					try {
						LogEvents.RaiseErrorLogged (ex);
					} catch (Exception ex2) {
						Console.Out.WriteLine ("Error raising error logged event: " + ex2);
					}
				}
			}
		}

		#endregion
	}
}
