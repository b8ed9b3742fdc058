using System.IO;
using System.Linq;
using FlowDomain;
using FlowDomainDTO;
using garviNo.Flow.ViewModels;
using OfficeOpenXml;
using Tests.TestBuilder;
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
            using (flow.Enter())
            {
                FlowQuestion asked = ExtFlow.AskAndAnswer(flow, "EE0001", "31", "3");
                ExtFlow.EndQuestion(flow);
                FlowSession session = flow.Controller.currentSession;
                string answer = asked.GetResponseByStudent(session.GetParticipantByDeviceId("EE0001")).Response;
                string folder = ExtFlow.Folder("export");
                CoreFileDialog dialog = flow.FileDialog;
                SessionResultsMainViewModel results = new SessionResultsMainViewModel();

                string html = Path.Combine(folder, "results.html");
                dialog.Answer(html);
                results.ExportResultsToHTML();
                Assert.True(ClassroomFlow.WaitFor(() => results.PopUpViewModel.ClickAcceptButtonCallback != null && File.Exists(html), 15));
                Assert.Contains("<td>" + answer + "</td>", File.ReadAllText(html));

                string excel = Path.Combine(folder, "results.xlsx");
                dialog.Answer(excel);
                results.ExportResultsToExcel();
                Assert.True(ClassroomFlow.WaitFor(() => File.Exists(excel) && new FileInfo(excel).Length > 0, 15));
                using (ExcelPackage book = new ExcelPackage(new FileInfo(excel)))
                {
                    ExcelWorksheet sheet = book.Workbook.Worksheets.First();
                    int column = 4 + session.Questions.Cast<FlowQuestion>().OrderBy(q => q.QuestionNumber).ToList().IndexOf(asked);
                    Assert.Contains(answer, Enumerable.Range(2, session.Participants.Count).Select(row => sheet.Cells[row, column].Text));
                }

                string lesson = Path.Combine(folder, "lesson.fll");
                dialog.Answer(lesson);
                results.ExportTestFlow();
                results.PopUpViewModel.Title = "Lesson";
                results.PopUpViewModel.ClickAcceptButton();
                Assert.True(ClassroomFlow.WaitFor(() => File.Exists(lesson) && new FileInfo(lesson).Length > 0, 15));
                FlowTestDefinitionDTO test = FlowBaseDTO.XMLToFlowEntity<FlowTestDefinitionDTO>(File.ReadAllText(lesson));
                Assert.Equal("Lesson", test.Title);
                Assert.Equal(session.Questions.Count, test.QuestionDefinitions.Count);
            }
        }
    }
}
