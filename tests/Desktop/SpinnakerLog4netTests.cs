/*
 * Checks that Spinnaker log calls are routed into log4net's "Spinnaker" logger. A MemoryAppender
 * is attached to that logger, then the Linux bridge configuration and the log4net adapter are
 * initialized in that order. An ERROR passed to the configured LogHandler must arrive as exactly
 * one Error event carrying the same message.
 */
using System;
using System.Linq;
using log4net;
using log4net.Appender;
using log4net.Repository.Hierarchy;
using Spinnaker.Bridge.Linux;
using Spinnaker.Core;
using Spinnaker.Log4net;
using Xunit;

namespace Tests.Desktop
{
    public class SpinnakerLog4netTests
    {
        [Fact]
        public void SpinnakerErrorsReachTheSpinnakerLogger()
        {
            MemoryAppender appender = new MemoryAppender();
            Logger logger = (Logger)LogManager.GetLogger("Spinnaker").Logger;
            logger.AddAppender(appender);
            // The logger is opened to every level, and its repository marked configured, before
            // anything is logged.
            logger.Level = log4net.Core.Level.All;
            logger.Repository.Configured = true;
            try
            {
                LinuxSpinnakerConfiguration.Init();
                SpinnakerLog4netAdapter.Init();
                SpinnakerConfiguration.CurrentConfig.LogHandler(SpinnakerLogLevel.ERROR, "bridge failed", new InvalidOperationException());

                // Single() fails if the call logged nothing or logged more than once.
                var logged = appender.GetEvents().Single();
                Assert.Equal(log4net.Core.Level.Error, logged.Level);
                Assert.Equal("bridge failed", logged.RenderedMessage);
            }
            finally
            {
                // The appender is removed in finally, even when an assertion fails, so later
                // logging is not collected here.
                logger.RemoveAppender(appender);
            }
        }
    }
}
