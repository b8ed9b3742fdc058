/*
 * Drives the results view model through three exports of the shared classroom session and checks
 * each output file. Before each export, CoreFileDialog gets the path the export's save dialog will
 * return. The test then polls with ClassroomFlow.WaitFor until the file exists, and reads it back
 * as text, as an Excel workbook through EPPlus, or as test-definition XML. The second test plays
 * the results page's part for a drawn answer: it waits for the background request, reports the
 * background as loaded, then hands over a PNG data URL. At the end it removes its drawing question
 * from the shared session.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using FlowDomain;
using FlowDomainDTO;
using garviNo.Flow;
using garviNo.Flow.Messages;
using garviNo.Flow.ViewModels;
using OfficeOpenXml;
using Tests.TestBuilder;
using Xunit;

namespace Tests.Flow
{
    /// <summary>
    /// The session results window exports the session to HTML and Excel and saves
    /// its questions as a test, through SessionController and ExportManager.
    /// </summary>
    public class ExportTests
    {
        [Fact]
        public void SessionResultsExportToHtmlExcelAndATest()
        {
            ClassroomFlow flow = ClassroomFlow.Started;
            using (flow.Enter())
            {
                // Asks a question, has device EE0001 answer it, and keeps the question so its
                // stored response can be compared with the exported cells.
                FlowQuestion asked = QuestionSteps.AskAndAnswer(flow, "EE0001", "31", "3");
                QuestionSteps.EndQuestion(flow);
                FlowSession session = flow.Controller.currentSession;
                // The expected text is read from the session, not written into the test, so it
                // matches whatever form the stored response takes.
                string answer = asked.GetResponseByStudent(session.GetParticipantByDeviceId("EE0001")).Response;
                string folder = QuestionSteps.Folder("export");
                CoreFileDialog dialog = flow.FileDialog;
                SessionResultsMainViewModel results = new SessionResultsMainViewModel();

                string html = Path.Combine(folder, "results.html");
                // Answer is called before each export, so the save dialog that export opens gets
                // this path.
                dialog.Answer(html);
                results.ExportResultsToHTML();
                // The HTML export counts as done once the file exists and the pop-up has its
                // accept callback set; both are polled for up to the same 15 used throughout.
                Assert.True(ClassroomFlow.WaitFor(() => results.PopUpViewModel.ClickAcceptButtonCallback != null && File.Exists(html), 15));
                // The answer must appear as a plain table cell of its own.
                Assert.Contains("<td>" + answer + "</td>", File.ReadAllText(html));

                string excel = Path.Combine(folder, "results.xlsx");
                dialog.Answer(excel);
                results.ExportResultsToExcel();
                // The length check as well as existence keeps a file that is still empty from
                // being opened.
                Assert.True(ClassroomFlow.WaitFor(() => File.Exists(excel) && new FileInfo(excel).Length > 0, 15));
                using (ExcelPackage book = new ExcelPackage(new FileInfo(excel)))
                {
                    ExcelWorksheet sheet = book.Workbook.Worksheets.First();
                    // Question columns start at 4 and follow question-number order; for example,
                    // if the asked question is third by number, IndexOf gives 2 and the column is
                    // 6.
                    int column = 4 + session.Questions.Cast<FlowQuestion>().OrderBy(q => q.QuestionNumber).ToList().IndexOf(asked);
                    // Rows 2 to Participants.Count + 1 hold the participants below the header row;
                    // the answer must be in one of them, whichever row its participant has.
                    Assert.Contains(answer, Enumerable.Range(2, session.Participants.Count).Select(row => sheet.Cells[row, column].Text));
                }

                string lesson = Path.Combine(folder, "lesson.fll");
                dialog.Answer(lesson);
                // ExportTestFlow opens a pop-up for the title; the title is set and accepted
                // before the file is written, which is why the wait comes after ClickAcceptButton.
                results.ExportTestFlow();
                results.PopUpViewModel.Title = "Lesson";
                results.PopUpViewModel.ClickAcceptButton();
                Assert.True(ClassroomFlow.WaitFor(() => File.Exists(lesson) && new FileInfo(lesson).Length > 0, 15));
                // The saved file is XML read back as a FlowTestDefinitionDTO, with one question
                // definition expected per session question.
                FlowTestDefinitionDTO test = FlowBaseDTO.XMLToFlowEntity<FlowTestDefinitionDTO>(File.ReadAllText(lesson));
                Assert.Equal("Lesson", test.Title);
                Assert.Equal(session.Questions.Count, test.QuestionDefinitions.Count);
            }
        }

        /// <summary>
        /// A drawn (constructed) answer goes to the HTML and Excel files as the picture the results
        /// page draws of it over the question's background, not as the drawing's XML.
        /// </summary>
        [Fact]
        public void ConstructedAnswersAreExportedAsTheirPictures()
        {
            ClassroomFlow flow = ClassroomFlow.Started;
            using (flow.Enter())
            {
                // Any running question is ended first, so a new one can be started.
                QuestionSteps.EndQuestion(flow);
                FlowSession session = flow.Controller.currentSession;
                // A vPad joins as VPadManager reports it; a drawing question is asked and the vPad's
                // drawn answer comes in as VPadManager hands it on.
                FlowParticipant pad = new FlowParticipant();
                pad.FlowDevice.DeviceId = "cr-pad";
                pad.FlowDevice.DeviceInfo.Type = FlowDeviceType.vPad;
                pad.Student.StudentId = "cr-pad";
                pad.ChangeParticipantStatusToConnected();
                // Routing the join message puts the vPad in the session, where
                // GetParticipantByDeviceId finds it later for the Excel row.
                flow.Router.HandleMessage(new ParticipantJoinsMessage { participant = pad });
                CRQuestionViewModel ask = new CRQuestionViewModel();
                // A 90-second limit and a question value of 1, then StartQuestion; the session
                // turns to Voting once the drawing question is live.
                ask.MaxTimeSelectedSpinnerCo = "00:01:30";
                ask.QuestionValue = "1";
                ask.StartQuestion();
                Assert.True(ClassroomFlow.WaitFor(() => session.Status == FlowSessionStatus.Voting, 15), "no drawing question: " + session.Status);
                FlowQuestion drawing = flow.Controller.currentQuestion;
                try
                {
                    // The response carries the question definition's InternalId, which ties it to
                    // this question; its XML is the drawing form that must not reach either
                    // export.
                    flow.Router.HandleMessage(new ResponseReceivedMessage { DeviceId = "cr-pad", Response = "<shapes><shape type='line'/></shapes>", InternalId = drawing.getQuestionDefinition().InternalId });
                    Assert.True(ClassroomFlow.WaitFor(() => drawing.StudentResponses.Count == 1, 15), "no drawn answer " + drawing.getQuestionDefinition().QuestionType);
                    QuestionSteps.EndQuestion(flow);
                    string picture;
                    // A blank 6x4 PNG, base64-encoded, is what the page reports as the drawn
                    // picture; that exact text is then searched for in the HTML.
                    using (Bitmap bitmap = new Bitmap(6, 4))
                    using (MemoryStream png = new MemoryStream())
                    {
                        bitmap.Save(png, ImageFormat.Png);
                        picture = Convert.ToBase64String(png.ToArray());
                    }
                    string folder = QuestionSteps.Folder("drawn");

                    // The results page's side: it loads the background, then draws the answer.
                    Action<SessionResultsMainViewModel> page = results =>
                    {
                        // The export first sets CRExportBackgroundImage, and only after that is
                        // BackgroundImageLoadedExport called.
                        Assert.True(ClassroomFlow.WaitFor(() => results.CRExportBackgroundImage != null, 15), "background not asked");
                        results.BackgroundImageLoadedExport();
                        // ResponseImageGenerated is retried while it throws
                        // NullReferenceException; the first call that returns ends the wait.
                        Assert.True(ClassroomFlow.WaitFor(() => { try { results.ResponseImageGenerated("data:image/png;base64," + picture); return true; } catch (NullReferenceException) { return false; } }, 15));
                    };
                    string html = Path.Combine(folder, "drawn.html");
                    flow.FileDialog.Answer(html);
                    SessionResultsMainViewModel toHtml = new SessionResultsMainViewModel();
                    toHtml.ExportResultsToHTML();
                    // The page runs after the export call, because the export is what asks for the
                    // background.
                    page(toHtml);
                    Assert.True(ClassroomFlow.WaitFor(() => File.Exists(html), 15));
                    Assert.Contains("<img src=\"data:image/png;base64," + picture + "\"/>", File.ReadAllText(html));
                    // No "shapes" text in the file means the drawing's XML was not written.
                    Assert.DoesNotContain("shapes", File.ReadAllText(html));

                    string excel = Path.Combine(folder, "drawn.xlsx");
                    flow.FileDialog.Answer(excel);
                    SessionResultsMainViewModel toExcel = new SessionResultsMainViewModel();
                    toExcel.ExportResultsToExcel();
                    page(toExcel);
                    Assert.True(ClassroomFlow.WaitFor(() => File.Exists(excel) && new FileInfo(excel).Length > 0, 15));
                    using (ExcelPackage book = new ExcelPackage(new FileInfo(excel)))
                    {
                        ExcelWorksheet sheet = book.Workbook.Worksheets.First();
                        // The row is 2 plus the participant's index; for example, index 0 gives
                        // row 2.
                        int row = 2 + session.Participants.Cast<FlowParticipant>().ToList().IndexOf(session.GetParticipantByDeviceId("cr-pad"));
                        int column = 4 + session.Questions.Cast<FlowQuestion>().OrderBy(q => q.QuestionNumber).ToList().IndexOf(drawing);
                        OfficeOpenXml.Drawing.ExcelDrawing drawn = sheet.Drawings.Single();
                        // EPPlus drawing anchors are zero-based, so a picture anchored at row - 1,
                        // column - 1 sits in the answer's cell; exactly one drawing may exist.
                        Assert.Equal(new[] { row - 1, column - 1 }, new[] { drawn.From.Row, drawn.From.Column });
                        // The cell itself stays empty, so the answer is present only as the
                        // picture.
                        Assert.Equal(string.Empty, sheet.Cells[row, column].Text);
                    }
                }
                finally
                {
                    // A drawn answer left in the shared session would wait for a page in later exports.
                    lock (session.Questions)
                    {
                        session.Questions.Remove(drawing);
                    }
                    // The devices must come free again for the tests that follow.
                    Assert.True(flow.ClearParticipants(), "devices not available again");
                }
            }
        }
    }
}
