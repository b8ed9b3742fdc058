using PufferFish.Core.DataModel.Entities;
using Xunit;

namespace Tests.Desktop
{
    /// <summary>
    /// Student tablets, through the started Desktop (tests/DesktopStart, scenario StudentTablet): a tablet
    /// whose sticker no student of the class has is refused; a tablet played over 127.0.0.1 joins with its
    /// student's sticker, confirms its identity, receives the multiple-choice question (with its choices) a presenter
    /// device connected to the program starts and the screenshot the question zone takes of it, answers B, and the answer
    /// is stored for the student and sent back. The device's status bar, on connecting and when asked, counts the joined
    /// student; its question zone counts the vote; its report pages (answer distribution, student performance,
    /// performance summary, item summary) show the answer in their rows. The device stops it, marks B correct on its answer
    /// page and starts a second question, which the tablet and the second student, on a clicker through the Device Manager
    /// stand-in, answer C. The key, the answers, both questions' screenshots and the student's one correct answer are in
    /// the database, read back in a new session, and no error is logged. A tablet's packet whose application ID is not
    /// four bytes long reads back its fields after the ID.
    /// </summary>
    public class StudentTabletTests
    {
        [Fact]
        public void TabletJoinsReceivesTheQuestionAndItsAnswerIsStored()
        {
            string[] lines = StartTests.Run(StartTests.NewHome(), "StudentTablet");

            Assert.Contains("tablet.stranger=False", lines);
            Assert.Contains("tablet.connected=True", lines);
            Assert.Contains("tablet.student=Ada Byron Connected Validated", lines);
            Assert.Contains("tablet.classroom=Algebra", lines);
            Assert.Contains("tablet.question=? 1 MultipleChoice 5", lines);
            Assert.Contains("tablet.screenshot=VerbalSession question.jpg", lines);
            Assert.Contains("tablet.answered=True B", lines);
            Assert.Contains("tablet.stored=S-17 B", lines);
            Assert.Contains("tablet.statusbar=1,1", lines);
            Assert.Contains("tablet.zone=Ready 0,CollectingAnswers 0,CollectingAnswers 1", lines);
            Assert.Contains("tablet.reports=B:1 7:Ada Byron:B 7:Ada Byron:0 1:0", lines);
            Assert.Contains("tablet.saved=1 key B shot:7 B;2 key B shot:7 C,8 C correct:7 1,8 0", lines);
            Assert.DoesNotContain(lines, l => l.Contains(" ERROR "));

            StudentEntity read = StudentEntity.CreateInstanceFromPacket(StudentEntity.CreateBytePacketFromStudentEntity(new StudentEntity { ApplicationId = "SML", StickerId = 7 }));
            Assert.Equal(7, read.StickerId);
        }
    }
}
