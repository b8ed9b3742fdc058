using Xunit;

namespace Tests.Desktop
{
    /// <summary>
    /// The started Desktop's LAN self host (tests/DesktopStart, scenario SelfHost): a browser student, played by an
    /// HTTP client on 127.0.0.1, attaches and joins (the cloud off) and gets its join result, receives the question the
    /// teacher asks, its answer is stored and it gets the vote's acknowledgement.
    /// </summary>
    public class SelfHostTests
    {
        [Fact]
        public void BrowserStudentAttachesReceivesTheQuestionAndItsAnswerIsStored()
        {
            string[] lines = StartTests.Run(StartTests.NewHome(), "SelfHost");

            Assert.Contains("selfhost.page=True", lines);
            Assert.Contains("selfhost.joined=True Anonymous 1", lines);
            Assert.Contains("selfhost.question=True 4", lines);
            Assert.Contains("selfhost.stored=C", lines);
            Assert.Contains("selfhost.ack=1 1", lines);
        }
    }
}
