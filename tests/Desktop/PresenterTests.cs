using Xunit;

namespace Tests.Desktop
{
    /// <summary>
    /// The started Desktop program's presenter manager (tests/DesktopStart, scenario PresenterDevice): page
    /// messages from a played presenter device move the zone page it tracks (lesson 15, question 18; a monitor page is no zone page),
    /// and the presenter it gives for the device follows the device's lock-all button.
    /// </summary>
    public class PresenterTests
    {
        [Fact]
        public void PresenterDevicePagesAndButtonsReachThePresentersOfTheStartedProgram()
        {
            string[] lines = StartTests.Run(StartTests.NewHome(), "PresenterDevice");

            Assert.Equal(new[] { "presenter.page=15", "presenter.locks=All", "presenter.page=18" },
                System.Array.FindAll(lines, l => l.StartsWith("presenter.")));
        }
    }
}
