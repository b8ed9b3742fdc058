/*
 * Tests the logging wrappers. The container's ILogManager logs through log4net, captured here by a
 * MemoryAppender, and respects the threshold set with SetLoggingThreshold. An error log raises
 * OnErrorLogged with its exception. ObservableLog keeps its entries newest first and drops those
 * below its threshold.
 */
using System;
using System.Linq;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Utility;
using log4net.Appender;
using Xunit;

namespace Tests.Cornerstone
{
    public class LoggingTests
    {
        [Fact]
        public void LoggerWritesToLog4NetAtTheThresholdAndRaisesErrorEvents()
        {
            ILogManager logManager = ApplicationContainer.Instance.ResolveConcrete<ILogManager>();
            MemoryAppender appender = new MemoryAppender();
            // BasicConfigurator attaches the appender to log4net's root logger, so it sees events
            // from every logger in the process.
            log4net.Config.BasicConfigurator.Configure(appender);
            ILog log = logManager.GetLogger("Tests.Cornerstone.LoggingTests");
            ILogEvents logEvents = ApplicationContainer.Instance.ResolveConcrete<ILogEvents>();
            // Assigning the static BaseLog.LogEvents connects the loggers to the resolved
            // ILogEvents, which the handler below listens on.
            BaseLog.LogEvents = logEvents;
            Exception raised = null;
            // Matching on the message ignores errors that other code raises through the same
            // events.
            logEvents.OnErrorLogged += ex => { if (ex.Message == "boom") raised = ex; };

            try
            {
                log.Info("first");
                logManager.SetLoggingThreshold((int)Log_Level.Error);
                log.Warn("dropped");
                InvalidOperationException failure = new InvalidOperationException("boom");
                log.Error("second", failure);

                // Filtering by logger name is needed because the root-level appender also holds
                // other loggers' events.
                string[] messages = appender.GetEvents().Where(e => e.LoggerName == "Tests.Cornerstone.LoggingTests").Select(e => e.RenderedMessage).ToArray();
                Assert.Equal(2, messages.Length);
                Assert.Equal("first", messages[0]);
                // The rendered error message holds the text, a newline and then the exception's
                // string form.
                Assert.StartsWith("second\nSystem.InvalidOperationException: boom", messages[1]);
                Assert.Same(failure, raised);
                // After the threshold is raised to Error, IsLogLevelEnabled reports Warn as off,
                // which matches the dropped warning.
                Assert.False(log.IsLogLevelEnabled(Log_Level.Warn));
            }
            finally
            {
                // Resetting to Debug in finally undoes the threshold change even when an assertion
                // fails.
                logManager.SetLoggingThreshold((int)Log_Level.Debug);
            }
        }

        [Fact]
        public void ObservableLogKeepsNewestEntryFirst()
        {
            ObservableLogManager logManager = new ObservableLogManager();
            // The cast holds because ObservableLogManager hands out ObservableLog instances.
            ObservableLog log = (ObservableLog)logManager.GetLogger(typeof(LoggingTests));
            log.Info("one");
            logManager.SetLoggingThreshold((int)Log_Level.Warn);
            log.Info("hidden");
            log.Warn("two");

            // "hidden" at Info falls below the Warn threshold and is never recorded, and the
            // newest entry comes first, so "two" precedes "one".
            Assert.Equal(new[] { "two", "one" }, log.Entries.ToArray());
        }
    }
}
