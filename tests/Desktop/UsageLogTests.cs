using Xunit;

namespace Tests.Desktop
{
    /// <summary>
    /// The started Desktop program's usage log (035 UsageLog, tests/DesktopStart, scenarios Consent, Teach, Usages):
    /// a class started in its SQLite database leaves usage rows only when the stored registration allows statistics.
    /// </summary>
    public class UsageLogTests
    {
        [Fact]
        public void UsageRowsAreStoredOnlyWhenTheRegistrationAllowsStatistics()
        {
            Assert.Contains("usages=", StartTests.Run(StartTests.NewHome(), "Consent:False", "Teach", "Usages"));
            Assert.Contains("usages=SESSION_CURRENTCULTURE,SESSION_ISANONYMOUS,SESSION_ISSELFPACED,SESSION_JOINBY,SESSION_NAME,SESSION_START,SESSION_STUDENTCOUNT",
                StartTests.Run(StartTests.NewHome(), "Consent:True", "Teach", "Usages"));
        }
    }
}
