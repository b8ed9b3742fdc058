using System.Linq;
using System.Xml.Linq;
using FlowDomain;
using garviNo.Flow;
using garviNo.Flow.ViewModels;
using LmsServer;
using Xunit;

namespace Tests.Flow
{
    /// <summary>
    /// The teacher signs in to the LMS (its stand-in on 127.0.0.1), imports a
    /// course roster, and uploads the session's grades, through the LMS view models and clients.
    /// </summary>
    public class LmsTests
    {
        private const string Roster =
            "<lms><teacher username='ann' password='secret'/>" +
            "<course id='7' fullname='Geography' teacher='ann'>" +
            "<student idUser='u1' username='jdoe' firstname='John' lastname='Doe' idStudent='1001' idAssignment='m1' remoteId=''/>" +
            "</course><course id='8' fullname='History' teacher='bob'/></lms>";

        [Fact]
        public void RosterComesFromMoodleAndGradesGoBackToIt()
        {
            ClassroomFlow flow = ClassroomFlow.Started;
            using (flow.Enter())
            {
                QuestionSteps.EndQuestion(flow);
                FlowSession session = flow.Controller.currentSession;
                using (LmsHttpServer lms = new LmsHttpServer(new LmsData(XElement.Parse(Roster), null), 0))
                {
                    lms.Start();
                    LMSConnectionViewModel connect = new LMSConnectionViewModel();
                    connect.setLmsServer("0");
                    connect.ServerURL = lms.BaseUrl + "/";
                    connect.UserName = "ann";
                    connect.Password = "secret";
                    connect.ConnectToLMS();
                    Assert.True(ClassroomFlow.WaitFor(() => FlowBaseConfig.Conect && flow.Controller.LmsClient != null, 15));

                    LMSConnectionGroupsViewModel courses = new LMSConnectionGroupsViewModel();
                    courses.LoadUI();
                    Assert.Equal(new[] { "Geography" }, courses.LMSCourses.Select(c => c.Name));
                    courses.LoadUsersFromLms();
                    Assert.True(ClassroomFlow.WaitFor(() => session.RosterStudents.Count == 1 && session.currentLmsCourse != null, 15));

                    // The student's clicker joins and the teacher matches it to the student, as in the
                    // users window; the student answers.
                    QuestionSteps.AskAndAnswer(flow, "EE0002", "32", "1");
                    FlowParticipant john = session.GetParticipantByDeviceId("EE0002");
                    bool matched = false;
                    flow.Controller.MatchParticipant(john.InternalId, 1001, (student, participant) => matched = true);
                    Assert.True(ClassroomFlow.WaitFor(() => matched, 10));
                    Assert.Equal("u1", john.getStudent().LmsUserId);
                    QuestionSteps.EndQuestion(flow);

                    // The upload the window's save button starts (the other participants of this shared
                    // classroom are not on the roster, so the window itself would refuse).
                    LmsUploadStudentGradesViewModel upload = new LmsUploadStudentGradesViewModel();
                    upload.UploadGradesThread();
                    Assert.Equal(1, lms.Data.Grades.Count);
                    XElement grades = lms.Data.Grades.Single();
                    Assert.Equal("7", (string)grades.Element("courseid"));
                    XElement grade = grades.Elements("grade").Single(g => (string)g.Element("userid") == "u1");
                    Assert.Equal(session.GetUserTotalGrade(john), double.Parse((string)grade.Element("ugrade"), System.Globalization.CultureInfo.InvariantCulture), 2);
                    Assert.Equal(upload.BackToMenu, upload.PopUpViewModel.ClickAcceptButtonCallback);
                    AssertDeviceUpdateCounted(flow.Controller.LmsClient, lms, john);
                    connect.DisconnectFromLMS();

                    // Blackboard: a sign-in refused (unknown user) leaves the LMS's connections free for the retry.
                    connect.setLmsServer("1");
                    connect.UserName = "nobody";
                    connect.ConnectToLMS();
                    Assert.True(ClassroomFlow.WaitFor(() => connect.LoginError, 15));
                    connect.UserName = "ann";
                    connect.ConnectToLMS();
                    Assert.True(ClassroomFlow.WaitFor(() => FlowBaseConfig.Conect && flow.Controller.LmsClient is garviNo.Flow.Services.LMSClientBlackBoard, 15));
                    AssertDeviceUpdateCounted(flow.Controller.LmsClient, lms, john);
                    connect.DisconnectFromLMS();
                }
            }
        }

        /// <summary>
        /// A device update the LMS takes counts its devices; one it refuses (its sign-in lost when it
        /// restarted) counts as failed, not as done.
        /// </summary>
        private static void AssertDeviceUpdateCounted(garviNo.Flow.Services.ILMSClient client, LmsHttpServer lms, FlowParticipant student)
        {
            var students = new System.Collections.Generic.List<FlowParticipant> { student };
            Assert.Equal(1, client.updateParticipantDevice("7", students));
            using (LmsHttpServer restarted = new LmsHttpServer(lms.Data, 0))
            {
                restarted.Start();
                client.setLMSBaseUrl(restarted.BaseUrl);
                Assert.Equal(-1, client.updateParticipantDevice("7", students));
                client.setLMSBaseUrl(lms.BaseUrl);
            }
        }

        [Fact]
        public void RosterWithLetteredStudentIdIsMerged()
        {
            FlowSession session = new FlowSession();
            session.MergeLMSUsers(new System.Collections.Generic.List<LMSUser> {
                new LMSUser { Id = "u2", FirstName = "Ann", LastName = "Lee", StudentId = "S1002" },
                new LMSUser { Id = "u3", FirstName = "Bob", LastName = "Ray", StudentId = "1003" } });
            Assert.Equal(new[] { "S1002", "1003" }, session.RosterStudents.Cast<FlowStudent>().Select(s => s.StudentId));
        }
    }
}
