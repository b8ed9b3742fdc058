using Xunit;

namespace Tests.Desktop
{
    /// <summary>The Desktop program's standards (tests/DesktopStart), read through its standard repository.</summary>
    public class StandardTests
    {
        [Fact]
        public void QuestionTagCarryingAStoredStandardsSimpleIdGivesTheQuestionThatStandard()
        {
            string[] lines = StartTests.Run(StartTests.NewHome(), "Standard:RL.3.1");
            Assert.Contains("standard.tag=Sky CC RL.3.1 True", lines);
        }
    }
}
