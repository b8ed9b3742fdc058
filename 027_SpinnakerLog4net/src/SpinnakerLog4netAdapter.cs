/*
 * Forwards log messages from the Spinnaker core into log4net. Init assigns a handler to the
 * current Spinnaker configuration, and that handler writes each message to one shared logger at
 * the log4net level that matches its Spinnaker level. Messages only reach log4net after Init has
 * run.
 */
using System;
using log4net;
using Spinnaker.Core;

namespace Spinnaker.Log4net
{
    public class SpinnakerLog4netAdapter
    {
        /// <summary>
        /// One static logger named "Spinnaker" receives every forwarded message.
        /// </summary>
        private static ILog spinnakerLog = LogManager.GetLogger("Spinnaker");

        public static void Init()
        {
            SpinnakerConfiguration spinnakerConfig = SpinnakerConfiguration.CurrentConfig;

            // This assignment takes the place of whatever handler the configuration held before,
            // so a second call to Init just sets a fresh handler.
            spinnakerConfig.LogHandler = (SpinnakerLogLevel logLevel, string msg, Exception ex) =>
            {
                // There is no default case, so a level outside these four is dropped without
                // logging.
                switch (logLevel)
                {
                    case SpinnakerLogLevel.DEBUG:
                        // With no exception, the message-only overload is called; otherwise the
                        // exception is passed along as well.
                        if (ex == null)
                        {
                            spinnakerLog.Debug(msg);
                        }
                        else
                        {
                            spinnakerLog.Debug(msg, ex);
                        }

                        break;

                    case SpinnakerLogLevel.INFORMATION:
                        if (ex == null)
                        {
                            spinnakerLog.Info(msg);
                        }
                        else
                        {
                            spinnakerLog.Info(msg, ex);
                        }

                        break;

                    case SpinnakerLogLevel.ERROR:
                        if (ex == null)
                        {
                            spinnakerLog.Error(msg);
                        }
                        else
                        {
                            spinnakerLog.Error(msg, ex);
                        }

                        break;

                    case SpinnakerLogLevel.WARNING:
                        if (ex == null)
                        {
                            spinnakerLog.Warn(msg);
                        }
                        else
                        {
                            spinnakerLog.Warn(msg, ex);
                        }

                        break;
                }
            };
        }
    }
}
