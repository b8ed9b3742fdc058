using Xunit;

namespace Tests.Desktop
{
    /// <summary>
    /// The response session reports the presenter device pages through, from the started Desktop (tests/DesktopStart,
    /// scenario SrsReports).
    /// </summary>
    public class ReportTests
    {
        /// <summary>
        /// A class of pads 3, 4, 5 joins by clicker; two questions are asked and ended, B correct on the first (pads answer
        /// B B A), C on the second (C A D). Each report page the presenter device shows is sent to it and counts them: the
        /// item summary lists question 1 before anyone answers, then two correct on question 1 and one on question 2 of a
        /// class of three; the performance summary, sorted by total score as chosen before the class and then by last name,
        /// each pad's student and number correct of two questions; the student performance each pad's student, last answer
        /// and mark.
        /// </summary>
        [Fact]
        public void EachReportPageCountsTheClassAnswersToTwoQuestions()
        {
            string[] lines = StartTests.Run(StartTests.NewHome(), "SrsReports");

            Assert.Contains("reports.joined=Phys3:3,Phys4:4,Phys5:5", lines);
            Assert.Contains("reports.unanswered=1:0 class=0", lines);
            Assert.Contains("reports.items=1:2,2:1 class=3", lines);
            Assert.Contains("reports.summary=3:Pad 3:2,4:Pad 4:1,5:Pad 5:0 of=2", lines);
            Assert.Contains("reports.byscore=3,4,5", lines);
            Assert.Contains("reports.byname=3,4,5", lines);
            Assert.Contains("reports.students=3:Pad 3:C:check,4:Pad 4:A:cross,5:Pad 5:D:cross", lines);
        }
    }
}
