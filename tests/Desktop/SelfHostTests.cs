using Tests.ExamView;
using Xunit;
using F = Tests.ExamView.ExamViewFiles;

namespace Tests.Desktop
{
    /// <summary>
    /// The started Desktop's LAN self host (tests/DesktopStart, scenario SelfHost): a browser student, played by an
    /// HTTP client on 127.0.0.1, attaches and joins (the cloud off) and gets its join result, receives the question the
    /// teacher asks, its answer is stored and it gets the vote's acknowledgement. A student who draws and joins again from
    /// a new page gets its drawing back as it sent it and is not reported unjoined when the first page leaves, and joins
    /// during the question do not try the cloud's hub. A detach or messages request without an id is answered as for an
    /// unknown student and the server goes on. A self-paced test from a test file (the cloud off) reaches the open page.
    /// </summary>
    public class SelfHostTests
    {
        [Fact]
        public void BrowserStudentAttachesReceivesTheQuestionAndItsAnswerIsStored()
        {
            string file = F.Save(F.TestV6("Unit 1 Quiz", ExamViewContentTests.MultipleChoice(), ExamViewContentTests.TrueFalse()), ".tst");
            string[] lines = StartTests.Run(StartTests.NewHome(), "SelfHost:" + file);

            Assert.Contains("selfhost.page=True", lines);
            Assert.Contains("selfhost.joined=True Anonymous 1", lines);
            Assert.Contains("selfhost.question=True 4", lines);
            Assert.Contains("selfhost.stored=C", lines);
            Assert.Contains("selfhost.ack=1 1", lines);
            Assert.Contains("selfhost.replayed=0.25,0.5,0.75,0.5 0.25,0.5,0.75,0.25 True,True,False,True 2,3 1,3 3,19", lines);
            Assert.Contains("selfhost.rejoin=True True 5 unjoined=False", lines);
            Assert.Contains("selfhost.noid=|[]|True", lines);
            Assert.DoesNotContain(lines, l => l.Contains("Error while using hub"));
            Assert.Contains("selfhost.test=True True 2", lines);
        }
    }
}
