/*
 * Publishes a two-question homework from a separate TestBuilder process to a local homework HTTP
 * server. It then submits one more student hand-in than the licence allows, logs in through
 * LogginHomeWorkViewModel and downloads the homework. Both sides share the server's data folder
 * and the port taken from the "#local" URL; the homework's id is the single directory the server
 * creates. The download replaces the controller's current session, so the finally block puts the
 * classroom session back and restores AllowAnonUsers.
 */
using System.IO;
using System.Linq;
using FlowDomain;
using garviNo.Cornerstone.Configuration;
using garviNo.Flow;
using garviNo.Flow.Services;
using garviNo.Flow.ViewModels;
using garviNo.FlowUtils.Services;
using HomeworkServer;
using Xunit;

namespace Tests.Flow
{
    /// <summary>
    /// A homework the TestBuilder published (started in its own process,
    /// tests/TestBuilderStart), handed in by its students, is downloaded into Flow's session through
    /// the homework window's view model and HomeWorkService, keeping no more students than the
    /// licence's homework downloads.
    /// </summary>
    public class HomeworkTests
    {
        [Fact]
        public void PublishedHomeworkIsDownloadedIntoTheSessionWithinTheLicenceCap()
        {
            ClassroomFlow flow = ClassroomFlow.Started;
            string data = QuestionSteps.Folder("homework");
            // The port comes from the configured "#local" homework URL, so Flow's client reaches
            // this server.
            using (HomeworkHttpServer server = new HomeworkHttpServer(data, new System.Uri(URLUtils.UrlHomeworkConnetions["#local"]).Port))
            {
                server.Start();
                // Published from the TestBuilder's homework window, a test of two questions.
                string[] lines = Tests.TestBuilder.StartTests.Start("OnSpinnakerReady", "MainContainterViewModel.AddQuestion", "PublishHomeworkClick",
                    "HomeworkVM.TeacherName=Ann", "HomeworkVM.TeacherEmail=ann@school.test", "HomeworkVM.HwIdPrefix=GEO#local", "HomeworkVM.Password=secret1",
                    "HomeworkVM.StartHomeworkUpload2");
                // After the upload, the data folder holds exactly one directory, named by the
                // homework id; that id must match the one in the TestBuilder's completion output
                // line.
                string id = Directory.GetDirectories(data).Select(Path.GetFileName).Single();
                Assert.Contains("8 homework=Upload completed. " + id, lines);

                using (flow.Enter())
                {
                    QuestionSteps.EndQuestion(flow);
                    FlowSession classroom = flow.Controller.currentSession;
                    // Saved here so the finally block can restore it.
                    bool anonymous = FlowBaseConfig.AllowAnonUsers;
                    Assert.True(flow.ClearParticipants(), "devices not available again");
                    int cap = ApplicationContainer.Instance.ResolveConcrete<FlowLicenseManager>().GetCurrentLicense().MaxHomeworkDownloads;
                    // Submits cap + 1 hand-ins; for example, a cap of 5 gives s1 to s6, so one of
                    // them must be left out of the download.
                    for (int i = 1; i <= cap + 1; i++)
                    {
                        server.Store.Submit(id, "s" + i, "Student", "N" + i, "B");
                    }

                    LogginHomeWorkViewModel login = new LogginHomeWorkViewModel();
                    login.HomeworkId = id + " #local";
                    // A wrong password comes first: Login must set VisibleErrorMessage, and the
                    // same view model is then reused with the right password.
                    login.HWPassword = "wrong";
                    login.Login();
                    Assert.True(ClassroomFlow.WaitFor(() => login.VisibleErrorMessage, 15));
                    login.HWPassword = "secret1";
                    login.Login();
                    // On failure the assertion message shows tError.
                    Assert.True(ClassroomFlow.WaitFor(() => login.PrepareHomeWork, 15), login.tError);
                    Assert.Contains("Teacher name: Ann", login.ValueArea);
                    login.GetHomeWorkClick();
                    // The download replaces currentSession, so a different reference shows it has
                    // started.
                    Assert.True(ClassroomFlow.WaitFor(() => flow.Controller.currentSession != classroom, 15));
                    FlowSession homework = flow.Controller.currentSession;
                    try
                    {
                        // The load's thread ends by making the downloaded session ready.
                        Assert.True(ClassroomFlow.WaitFor(() => homework.Status == FlowSessionStatus.Ready, 15));
                        Assert.Equal(2, homework.Questions.Count);
                        // Only cap of the cap + 1 hand-ins become participants.
                        Assert.Equal(cap, homework.Participants.Count);
                        FlowQuestion first = homework.Questions.Cast<FlowQuestion>().Single(q => q.QuestionNumber == 1);
                        // Every hand-in answered B, so the first participant's answer to question
                        // 1 must be B.
                        Assert.Equal("B", first.GetResponseByStudent((FlowParticipant)homework.Participants[0]).Response);
                    }
                    finally
                    {
                        // The classroom's session again, for the other tests.
                        flow.Controller.currentSession = classroom;
                        // Ready again, so later tests can start questions on it.
                        classroom.ChangeStatusToReady();
                        FlowBaseConfig.AllowAnonUsers = anonymous;
                    }
                }
            }
        }
    }
}
