using System.IO;
using System.Linq;
using FlowDomain;
using FlowDomainDTO;
using garviNo.Flow.ViewModels;
using OfficeOpenXml;
using Xunit;

namespace Tests.Flow
{
    /// <summary>
    /// Issue 10, job 1: the session results window exports the session to HTML and Excel and saves
    /// its questions as a test, through SessionController and ExportManager.
    /// </summary>
    public class ExtExportTests
    {
        [Fact]
        public void SessionResultsExportToHtmlExcelAndATest()
        {
            ClassroomFlow flow = ClassroomFlow.Started;
            FlowQuestion asked = ExtFlow.AskAndAnswer(flow, "EE0001", "31", "3");
            ExtFlow.EndQuestion(flow);
            FlowSession session = flow.Controller.currentSession;
            string answer = asked.GetResponseByStudent(session.GetParticipantByDeviceId("EE0001")).Response;
            string folder = ExtFlow.Folder("export");
            ExtFileDialog dialog = ExtFileDialog.Register();
            SessionResultsMainViewModel results = new SessionResultsMainViewModel();

            dialog.Answer = Path.Combine(folder, "results.html");
            results.ExportResultsToHTML();
            Assert.True(ClassroomFlow.WaitFor(() => results.PopUpViewModel.ClickAcceptButtonCallback != null && File.Exists(dialog.Answer), 15));
            string html = File.ReadAllText(dialog.Answer);
            Assert.Contains("<td>" + answer + "</td>", html);

            dialog.Answer = Path.Combine(folder, "results.xlsx");
            results.ExportResultsToExcel();
            Assert.True(ClassroomFlow.WaitFor(() => File.Exists(dialog.Answer) && new FileInfo(dialog.Answer).Length > 0, 15));
            using (ExcelPackage book = new ExcelPackage(new FileInfo(dialog.Answer)))
            {
                ExcelWorksheet sheet = book.Workbook.Worksheets.First();
                int column = 4 + session.Questions.Cast<FlowQuestion>().OrderBy(q => q.QuestionNumber).ToList().IndexOf(asked);
                Assert.Contains(answer, Enumerable.Range(2, session.Participants.Count).Select(row => sheet.Cells[row, column].Text));
            }

            dialog.Answer = Path.Combine(folder, "lesson.fll");
            results.ExportTestFlow();
            results.PopUpViewModel.Title = "Lesson";
            results.PopUpViewModel.ClickAcceptButton();
            Assert.True(ClassroomFlow.WaitFor(() => File.Exists(dialog.Answer) && new FileInfo(dialog.Answer).Length > 0, 15));
            FlowTestDefinitionDTO test = FlowBaseDTO.XMLToFlowEntity<FlowTestDefinitionDTO>(File.ReadAllText(dialog.Answer));
            Assert.Equal("Lesson", test.Title);
            Assert.Equal(session.Questions.Count, test.QuestionDefinitions.Count);
        }
    }
}
