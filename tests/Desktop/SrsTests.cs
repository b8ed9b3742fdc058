using Tests.ExamView;
using Xunit;
using F = Tests.ExamView.ExamViewFiles;

namespace Tests.Desktop
{
    /// <summary>
    /// Response sessions and their reports, through the started Desktop (tests/DesktopStart, scenarios Srs*).
    /// </summary>
    public class SrsTests
    {
        /// <summary>
        /// A class starts; a student tablet (sticker 7) and two clickers of the Device Manager stand-in join; a
        /// verbal question is asked and B marked correct; the tablet answers A, the clickers B: the votes are stored for
        /// their students, each clicker scores one correct, and the answer distribution a presenter device is sent counts
        /// them, also on the projected screen when the presenter asks. A batch of short answers holding one the database
        /// refuses stores none of them, and none is announced as stored.
        /// </summary>
        [Fact]
        public void VerbalQuestionVotesFromATabletAndClickersAreStoredAndCountedInTheReport()
        {
            string[] lines = StartTests.Run(StartTests.NewHome(), "SrsVerbal");

            Assert.Contains("srs.class=StartClass True", lines);
            Assert.Contains("srs.joined=4712:1,4713:2,Biol7:7", lines);
            Assert.Contains("srs.question=StartQuestion True 1", lines);
            Assert.Contains("srs.stored=1:B,2:B,7:A", lines);
            Assert.Contains("srs.report=A:1,B:2", lines);
            Assert.Contains("srs.scores=1:1,2:1,7:0", lines);
            Assert.Contains("srs.projected=B:2,A:1", lines);
            Assert.Contains("srs.refused=announced= stored=0", lines);
        }

        /// <summary>
        /// With students joining by serial number, two clickers of the Device Manager stand-in join a class as
        /// anonymous students and answer a verbal question: their votes are stored and announced under their serials.
        /// </summary>
        [Fact]
        public void ClickersJoiningBySerialHaveTheirVotesStored()
        {
            string[] lines = StartTests.Run(StartTests.NewHome(), "SrsSerial");

            Assert.Contains("srs.serial=4714:B,4715:C", lines);
        }

        /// <summary>
        /// A self-paced test without a class or a name cannot store its session and does not start.
        /// Self-paced tests with no class running, their answers played on the clickers of the Device Manager
        /// stand-in: from an answer key of three questions (keys A, C, B; pad 3 answers A C D, pad 4 B C B) and from
        /// a test file (the multiple-choice question keyed B, the true/false one keyed true; pad 3 answers A B, pad 4
        /// B A). Each starts, its keys reach the start result and the Device Manager (which takes multiple-choice
        /// questions only), the clickers' answers are stored under their questions, each answer announces its student's
        /// number correct so far, and the test ends with each student's percent correct and the average stored.
        /// </summary>
        [Fact]
        public void SelfPacedTestsFromAnAnswerKeyAndATestFileStartStoreTheClickersAnswersAndEnd()
        {
            string file = F.Save(F.TestV6("Unit 1 Quiz", ExamViewContentTests.MultipleChoice(), ExamViewContentTests.TrueFalse()), ".tst");
            string[] lines = StartTests.Run(StartTests.NewHome(), "SrsAnswerKey", "SrsTestFile:" + file);

            Assert.Contains("srs.unnamed=False EndClass", lines);
            Assert.Contains("srs.test=True StartTest keys=A,C,B gradable=3 dm=1,2,3", lines);
            Assert.Contains("srs.stored=1:A,B;2:C,C;3:D,B", lines);
            Assert.Contains("srs.scores=3:2,4:2", lines);
            Assert.Contains("srs.results=3:67,4:67 average=67", lines);
            Assert.Contains("srs.test=True StartTest keys=B,True gradable=2 dm=1", lines);
            Assert.Contains(lines, l => l.StartsWith("srs.stored=1:A,B;2:"));
            Assert.Contains("srs.scores=3:0,4:2", lines);
            Assert.Contains("srs.results=3:0,4:100 average=50", lines);
            Assert.Equal(2, System.Array.FindAll(lines, l => l == "srs.ended=EndClass").Length);
        }

        /// <summary>
        /// A self-paced test from the sample plugin loaded from the program folder: the program imports the plugin's
        /// test (keys B, D, A) into an answer key and starts it; pad 3 answers B D C, pad 4 A D A on the clickers of the
        /// Device Manager stand-in: the answers are stored under the plugin's questions, scored against its keys, and
        /// the test ends with each student's percent correct and the average stored.
        /// </summary>
        [Fact]
        public void SelfPacedTestFromAPluginImportsItsTestAndRunsToItsResults()
        {
            string[] lines = StartTests.Run(StartTests.NewHome(), "SrsPlugin");

            Assert.Contains("srs.test=True StartTest keys=B,D,A gradable=3 dm=1,2,3", lines);
            Assert.Contains("srs.stored=1:B,A;2:D,D;3:C,A", lines);
            Assert.Contains("srs.scores=3:2,4:2", lines);
            Assert.Contains("srs.results=3:67,4:67 average=67", lines);
        }
    }
}
