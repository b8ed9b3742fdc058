using Xunit;

namespace Tests.Desktop
{
    /// <summary>
    /// Response sessions and their reports, through the started Desktop (tests/DesktopStart, scenarios Srs*).
    /// </summary>
    public class SrsTests
    {
        /// <summary>
        /// A class starts; a student tablet (sticker 7) and two clickers of the Device Manager stand-in join; a
        /// verbal question is asked; the tablet answers A, the clickers B: the votes are stored for their students
        /// and the results zone's answer distribution counts them.
        /// </summary>
        [Fact]
        public void VerbalQuestionVotesFromATabletAndClickersAreStoredAndCountedInTheReport()
        {
            string[] lines = StartTests.Run(StartTests.NewHome(), "SrsVerbal");

            Assert.Contains("srs.dm=True", lines);
            Assert.Contains("srs.class=StartClass True", lines);
            Assert.Contains("srs.joined=4712:1,4713:2,P7:7", lines);
            Assert.Contains("srs.question=StartQuestion True 1", lines);
            Assert.Contains("srs.stored=1:B,2:B,7:A", lines);
            Assert.Contains("srs.report=A:1,B:2", lines);
        }
    }
}
