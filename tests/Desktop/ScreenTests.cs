using Xunit;

namespace Tests.Desktop
{
    /// <summary>
    /// The started Desktop program's screen (tests/DesktopStart, scenario Screen; under Xvfb the Xvfb display) with a
    /// red window over its top left quarter: the screenshot manager stores a screenshot of it in a class, and a presenter
    /// device played over 127.0.0.1, connected to the program, that asks for the video feed receives a 1024x768 frame of it;
    /// a second device viewing the stream goes on receiving frames once the presenter device closes its feed.
    /// </summary>
    public class ScreenTests
    {
        [Fact]
        public void ScreenshotIsStoredAndAFrameOfTheScreenReachesADevice()
        {
            string[] lines = StartTests.Run(StartTests.NewHome(), "Screen");

            Assert.Contains("screen.captured=True", lines);
            Assert.Contains("screen.shot=1280x1024 red=True,False", lines);
            Assert.Contains("screen.frame=1024x768 red=True,False", lines);
            Assert.Contains("screen.viewer=frames after the presenter closed", lines);
        }
    }
}
