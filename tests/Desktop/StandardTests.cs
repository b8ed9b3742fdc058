using Tests.ExamView;
using Xunit;
using F = Tests.ExamView.ExamViewFiles;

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

        /// <summary>
        /// A self-paced test from a test file whose first question carries a standard of its test's state TX and a
        /// national standard, the second a national standard only; the registration is in TX: the first question is
        /// stored with its TX standard, the second with the national (CC) standard, not the TX one of that number.
        /// </summary>
        [Fact]
        public void SelfPacedTestFromATestFileStoresEachQuestionWithTheStandardItsFileNames()
        {
            F.Question stateAndNational = ExamViewContentTests.MultipleChoice(), national = ExamViewContentTests.TrueFalse();
            stateAndNational.State = "TX";
            stateAndNational.StateStandard = "TX.3.1";
            stateAndNational.NationalStandard = national.NationalStandard = "RL.3.1";
            string file = F.Save(F.TestV6("Reading", stateAndNational, national), ".tst");

            string[] lines = StartTests.Run(StartTests.NewHome(), "Consent:False", "StandardTestFile:" + file);
            Assert.Contains("standard.file=True 1:TX TX.3.1;2:CC RL.3.1", lines);
        }
    }
}
