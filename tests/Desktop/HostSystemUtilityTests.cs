/*
 * Reads the application's screen information through ScreenManager. It checks that the screen is
 * primary, at least 640x480, and that its working area reaches the full width.
 */
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Log4NetWrapper;
using garviNo.Cornerstone.Utility;
using SteamPunk.HostSystemUtility;
using Xunit;

namespace Tests.Desktop
{
    public class HostSystemUtilityTests
    {
        [Fact]
        public void ApplicationScreenIsReadFromTheXServer()
        {
            // An ILogManager singleton is registered only when none is mapped yet, so a mapping
            // made by another test is kept.
            if (!ApplicationContainer.Instance.IsSingletonMapped<ILogManager>())
            {
                ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(ILogManager), typeof(LogManagerWrapper));
            }

            ScreenInfo screen = ScreenManager.GetApplicationScreenInformation();

            Assert.True(screen.IsPrimaryScreen);
            Assert.True(screen.Width >= 640 && screen.Height >= 480);
            Assert.Equal(screen.Width, screen.WorkingArea.Right);
        }
    }
}
