using System.IO;
using System.Linq;
using System.Threading;
using FlowDomain;
using garviNo.Flow.ViewModels;
using OfficeOpenXml;
using Xunit;

namespace Tests.Flow
{
    /// <summary>Participants and roster: import from CSV and Excel, export, matching.</summary>
    public class ClassroomRosterTests
    {
        [Fact]
        public void RosterComesFromCsvAndExcelGoesBackToExcelAndIsMatched()
        {
            ClassroomFlow flow = ClassroomFlow.Started;
            using (flow.Enter())
            {
                FlowSession session = flow.Controller.currentSession;
                UsersManagementViewModel users = new UsersManagementViewModel();
                string folder = Path.Combine(Path.GetTempPath(), "flow-roster-" + System.Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(folder);

                string csv = Path.Combine(folder, "class.csv");
                File.WriteAllLines(csv, new[] { "STUDENT_ID;FIRST_NAME;LAST_NAME;DEVICE_ID", "11;Ann;Lee", "12;Bob;Ray" });
                flow.FileDialog.Answer(csv);
                users.RemoveStudentsRosterForLoadNewCSV();
                Assert.True(ClassroomFlow.WaitFor(() => !users.ShowAlert && session.RosterStudents.Count == 2, 15));
                Assert.Equal("Bob", session.RosterStudents.Cast<FlowStudent>().Single(s => s.StudentId == "12").FirstName);

                string xlsx = Path.Combine(folder, "class.xlsx");
                using (ExcelPackage package = new ExcelPackage(new FileInfo(xlsx)))
                {
                    ExcelWorksheet sheet = package.Workbook.Worksheets.Add("Roster");
                    string[,] rows = { { "21", "Cid", "Moe" }, { "22", "Dee", "Fox" }, { "23", "Eve", "Gil" } };
                    for (int r = 0; r < 3; r++)
                    {
                        for (int c = 0; c < 3; c++) sheet.Cells[r + 1, c + 1].Value = rows[r, c];
                    }
                    package.Save();
                }
                flow.FileDialog.Answer(xlsx);
                users.RemoveStudentsRosterForLoadNewCSV();
                Assert.True(ClassroomFlow.WaitFor(() => !users.ShowAlert && session.RosterStudents.Count == 3, 15));
                Assert.Equal(new[] { "Cid", "Dee", "Eve" }, session.RosterStudents.Cast<FlowStudent>().Select(s => s.FirstName));

                // A blank line (or one with no separator) is the failing line: the file is refused, the roster stays.
                string bad = Path.Combine(folder, "bad.csv");
                File.WriteAllLines(bad, new[] { "71;Tam;Roe", "", "72;Uma;Sol", "malformedline" });
                string failing = null;
                System.Action<garviNo.Flow.Messages.ShowInstructionsPopupToImportRosterMessage> refused = m => failing = m.LineFail;
                flow.Router.AddHandler(refused);
                flow.FileDialog.Answer(bad);
                users.RemoveStudentsRosterForLoadNewCSV();
                Assert.True(ClassroomFlow.WaitFor(() => failing != null, 15));
                flow.Router.RemoveHandler(refused);
                Assert.Equal("", failing);
                Assert.True(ClassroomFlow.WaitFor(() => session.RosterStudents.Cast<FlowStudent>().Select(s => s.FirstName).SequenceEqual(new[] { "Cid", "Dee", "Eve" }), 15));

                string exported = Path.Combine(folder, "export.xlsx");
                users.RefreshViewModel();
                flow.FileDialog.Answer(exported);
                users.ExportToStudentsCSVFile();
                // The file dialog answers at once, so the export is written when the call returns.
                Assert.True(File.Exists(exported));
                using (ExcelPackage package = new ExcelPackage(new FileInfo(exported)))
                {
                    ExcelWorksheet sheet = package.Workbook.Worksheets[1];
                    Assert.Equal(new[] { "21", "22", "23" }, Enumerable.Range(1, 3).Select(r => sheet.Cells[r, 1].GetValue<string>()));
                    Assert.Equal("Fox", sheet.Cells[2, 3].GetValue<string>());
                }

                // A clicker that joins is matched to a roster student, then unmatched.
                flow.DeviceManager.FeedJoin("FACE01", "98");
                Assert.True(ClassroomFlow.WaitFor(() => session.GetParticipantByDeviceId("FACE01") != null, 15));
                FlowParticipant clicker = session.GetParticipantByDeviceId("FACE01");
                FlowStudent dee = session.RosterStudents.Cast<FlowStudent>().Single(s => s.FirstName == "Dee");
                ManualResetEventSlim matched = new ManualResetEventSlim();
                flow.Controller.MatchParticipant(clicker.InternalId, dee.InternalId, (student, participant) => matched.Set());
                Assert.True(matched.Wait(10000));
                Assert.Equal("22", clicker.Student.StudentId);
                Assert.Equal(clicker.InternalId, dee.IsMatched);
                ManualResetEventSlim unmatched = new ManualResetEventSlim();
                flow.Controller.UnmatchParticipant(clicker.InternalId, participant => unmatched.Set());
                Assert.True(unmatched.Wait(10000));
                Assert.Null(dee.IsMatched);
                Assert.Equal("98", clicker.Student.StudentId);

                // An upper-case extension loads too; an added student skips a roster student's id; a file of another kind keeps the roster.
                csv = Path.Combine(folder, "CLASS.CSV");
                File.WriteAllLines(csv, new[] { "3;Ann;Lee", "4;Bob;Ray" });
                flow.FileDialog.Answer(csv);
                users.RemoveStudentsRosterForLoadNewCSV();
                Assert.True(ClassroomFlow.WaitFor(() => !users.ShowAlert && session.RosterStudents.Count == 2, 15));

                // The new student would be the third, but 3 is Ann's id.
                ManualResetEventSlim added = new ManualResetEventSlim();
                flow.Controller.AddStudent((student, idsFixed) => added.Set());
                Assert.True(added.Wait(10000));
                Assert.Equal(new[] { "3", "4", "5" }, session.RosterStudents.Select(s => s.StudentId));

                string other = Path.Combine(folder, "class.txt");
                File.WriteAllLines(other, new[] { "7;Cid;Moe" });
                flow.FileDialog.Answer(other);
                users.RemoveStudentsRosterForLoadNewCSV();
                Assert.True(ClassroomFlow.WaitFor(() => !users.ShowAlert, 15));
                Assert.Equal(new[] { "3", "4", "5" }, session.RosterStudents.Select(s => s.StudentId));
            }
        }

        [Fact]
        public void ClickerRegistersItselfByTypingAStudentId()
        {
            ClassroomFlow flow = ClassroomFlow.Started;
            using (flow.Enter())
            {
                FlowSession session = flow.Controller.currentSession;
                UsersManagementViewModel users = new UsersManagementViewModel();
                string csv = Path.Combine(Path.GetTempPath(), "flow-selfreg-" + System.Guid.NewGuid().ToString("N") + ".csv");
                File.WriteAllLines(csv, new[] { "41;Ivy;Kim", "42;Jon;Lam" });
                flow.FileDialog.Answer(csv);
                users.RemoveStudentsRosterForLoadNewCSV();
                Assert.True(ClassroomFlow.WaitFor(() => !users.ShowAlert && session.RosterStudents.Count == 2, 15));

                flow.DeviceManager.FeedJoin("5EED01", "77");
                Assert.True(ClassroomFlow.WaitFor(() => session.GetParticipantByDeviceId("5EED01") != null, 15));
                ManualResetEventSlim started = new ManualResetEventSlim();
                flow.Controller.StartSelfRegistration(started.Set);
                Assert.True(started.Wait(10000));

                Assert.True(flow.DeviceManager.FeedVote("5EED01", "77", "42"));
                FlowParticipant clicker = session.GetParticipantByDeviceId("5EED01");
                Assert.True(ClassroomFlow.WaitFor(() => clicker.IsMatched != null, 15));
                Assert.Equal("Jon", clicker.Student.FirstName);

                ManualResetEventSlim ended = new ManualResetEventSlim();
                flow.Controller.EndSelfRegistration(ended.Set);
                Assert.True(ended.Wait(10000));
            }
        }

        [Fact]
        public void ClickerPressedInAssistedRegistrationTakesTheStudentShown()
        {
            ClassroomFlow flow = ClassroomFlow.Started;
            using (flow.Enter())
            {
                QuestionSteps.EndQuestion(flow);
                FlowSession session = flow.Controller.currentSession;
                UsersManagementViewModel users = new UsersManagementViewModel();
                string csv = Path.Combine(Path.GetTempPath(), "flow-assisted-" + System.Guid.NewGuid().ToString("N") + ".csv");
                File.WriteAllLines(csv, new[] { "51;Kai;Orr", "52;Lia;Pym" });
                flow.FileDialog.Answer(csv);
                users.RemoveStudentsRosterForLoadNewCSV();
                Assert.True(ClassroomFlow.WaitFor(() => !users.ShowAlert && session.RosterStudents.Count == 2, 15));
                Assert.True(ClassroomFlow.WaitFor(() => flow.DeviceManager.IsClassStarted && flow.DeviceManager.IsVotingOpen, 15));
                flow.DeviceManager.FeedJoin("A55151", "81");
                Assert.True(ClassroomFlow.WaitFor(() => session.GetParticipantByDeviceId("A55151") != null, 15));

                // The teacher starts the registration from the users window and shows the second student.
                users.RefreshViewModel();
                users.StartAssistedRegistry();
                Assert.Equal(FlowSessionStatus.AssistedRegistration, session.Status);
                AssistedRegistryViewModel registry = new AssistedRegistryViewModel();
                registry.InitViewModel();
                registry.GoToNextStudent();
                Assert.Equal("52", registry.CurrentStudent.StudentId);

                // Any key on the clicker registers it as that student.
                Assert.True(flow.DeviceManager.FeedVote("A55151", "81", "1"));
                FlowParticipant clicker = session.GetParticipantByDeviceId("A55151");
                Assert.True(ClassroomFlow.WaitFor(() => clicker.IsMatched != null, 15));
                Assert.Equal("Lia", clicker.Student.FirstName);
                Assert.True(ClassroomFlow.WaitFor(() => registry.Students.Single(s => s.StudentId == "52").IsMatched, 10));
                Assert.Equal("A55151", registry.Students.Single(s => s.StudentId == "52").DeviceId);
                Assert.False(registry.Students.Single(s => s.StudentId == "51").IsMatched);

                flow.Controller.EndAssistedRegistry();
                registry.DisableHandlers();
                Assert.Equal(FlowSessionStatus.Ready, session.Status);
            }
        }
    }
}
