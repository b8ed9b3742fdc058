using System.Linq;
using Xunit;

namespace Tests.Desktop
{
    /// <summary>
    /// The question timer, through the started Desktop (tests/DesktopStart, scenario QuestionTimer).
    /// </summary>
    public class TimerTests
    {
        /// <summary>
        /// A played presenter device switches the timer on and takes it down to 15 s; it starts a verbal question: the
        /// main window's page is told the timer runs from 0:15 and, counting down, syncs at 0:10, and so is the device: its
        /// question zone collects answers and its status bar shows the timer counting; the device pauses the question and
        /// the timer stops (the device's question zone no longer collects); it resumes and takes the rest off: the time
        /// runs out, which ends the question and resets the timer to its 15 s. No error is logged.
        /// </summary>
        [Fact]
        public void TheDevicesTimerCountsDownWhileTheQuestionRunsAndStopsWhenItEnds()
        {
            string[] lines = StartTests.Run(StartTests.NewHome(), "QuestionTimer");

            Assert.Contains("timer.on=True 15", lines);
            Assert.Contains("timer.counting=1 run 0:15,run 0:10", lines);
            Assert.Contains("timer.device=CollectingAnswers run 0:15,run 0:10", lines);
            Assert.Contains(lines, l => l == "timer.paused=EndQuestion stop 0:10 still=True" || l == "timer.paused=EndQuestion stop 0:09 still=True");
            Assert.Contains(lines, l => l == "timer.device=Paused stop 0:10" || l == "timer.device=Paused stop 0:09");
            string resumed = lines.Single(l => l.StartsWith("timer.resumed="));
            Assert.StartsWith("timer.resumed=run 0:", resumed);
            Assert.Contains(",run 0:00,stop 0:00,", resumed);
            Assert.EndsWith(",stop 0:15", resumed);
            Assert.Contains("timer.ended=EndQuestion True 15", lines);
            Assert.DoesNotContain(lines, l => l.Contains(" ERROR "));
        }
    }
}
