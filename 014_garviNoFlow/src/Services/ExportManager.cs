/*
 * Builds the result exports of the current session: an HTML report written as a UTF-8 file, and an
 * Excel workbook saved through EPPlus. Both export methods first clear a shared cancel flag. They
 * then ask the exporter for pictures of constructed answers, one request at a time, blocking on a
 * reset event that is polled every 100 ms so a cancel can end the wait. The pictures, keyed by
 * response, feed both the HTML answer cells and the worksheet drawings. Questions are always read
 * as a sorted copy taken under the session's lock, and visible labels come from resources with
 * English fallbacks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Resources;
using System.Text;
using System.Threading;
using FlowDomain;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Utility;
using OfficeOpenXml;

namespace garviNo.Flow.Services
{
    /// <summary>
    /// Writes the results of a session: an HTML page (a file, or the report sent to an LMS) and an
    /// Excel workbook, one row a participant and one column a question. Grades are the session's
    /// own: the teacher's grade where the teacher graded by hand, the automatic one otherwise.
    /// A constructed (drawn) answer is exported as the picture the exporter, the results page,
    /// draws of it over its question's background.
    /// </summary>
    public static class ExportManager
    {
        public enum HTMLType { FILE_EMBEDDED_IMAGES, MOODLE }

        public enum HTMLMenuType { STANDARD, JQUERY }

        private static readonly ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(ExportManager));

        /// <summary>
        /// Shared by every export. cancelLastOperation sets it, possibly from another thread, and
        /// the export loops and Replied poll it; volatile makes each poll read the latest write.
        /// Each export clears it when it starts, so a cancel issued before an export begins has no
        /// effect on that export.
        /// </summary>
        private static volatile bool cancelled;

        /// <summary>
        /// An export that is running stops before it writes its file.
        /// </summary>
        public static void cancelLastOperation()
        {
            cancelled = true;
        }

        public static void ExportSessionToHtml(IExport exporter, Action callback, string file)
        {
            // Cleared first, so a cancel left over from an earlier run does not stop this run at
            // once.
            cancelled = false;
            FlowSession session = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession;
            // The argument is evaluated first, so the drawn pictures are collected before the page
            // is built; that collection can block until the exporter replies or the export is
            // cancelled.
            string html = GetSessionHtmlReport(session, HTMLType.FILE_EMBEDDED_IMAGES, HTMLMenuType.STANDARD, string.Empty, string.Empty, true, true, DrawnAnswers(exporter, session));
            // A cancel that comes while pictures are collected still lets the page be built, but
            // nothing is written and the callback is not run.
            if (cancelled)
            {
                return;
            }
            // Written as UTF-8, which matches the charset meta tag that the report declares.
            File.WriteAllText(file, html, Encoding.UTF8);
            log.Debug("Session exported to " + file);
            if (callback != null)
            {
                callback();
            }
        }

        public static void ExportSessionToExcel(IExport exporter, Action callback, string file)
        {
            cancelled = false;
            FlowSession session = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession;
            // Taken once, so the header and every row use the same column order, by question
            // number.
            List<FlowQuestion> questions = Questions(session);
            // Collected before the workbook exists. With a null exporter no picture is requested,
            // and every answer is written as text.
            Dictionary<FlowResponse, string> drawn = DrawnAnswers(exporter, session);
            using (ExcelPackage package = new ExcelPackage())
            {
                ExcelWorksheet sheet = package.Workbook.Worksheets.Add(Text("sr_results", "Results"));
                // Row 1 is the header: three student columns, then one column per question
                // starting at column 4, then Score and Grade. With 3 questions, Score is in column
                // 7 and Grade in column 8.
                sheet.Cells[1, 1].Value = Text("student_id", "Student ID");
                sheet.Cells[1, 2].Value = Text("first_name", "First name");
                sheet.Cells[1, 3].Value = Text("last_name", "Last name");
                for (int q = 0; q < questions.Count; q++)
                {
                    sheet.Cells[1, 4 + q].Value = QuestionTitle(questions[q]);
                }
                sheet.Cells[1, 4 + questions.Count].Value = Text("lms_score", "Score");
                sheet.Cells[1, 5 + questions.Count].Value = Text("lms_grade", "Grade");

                int row = 2;
                foreach (FlowParticipant participant in session.Participants)
                {
                    // Checked once per participant. Returning here leaves the using block, so the
                    // package is disposed without being saved, and there is no file, log line or
                    // callback.
                    if (cancelled)
                    {
                        return;
                    }
                    FlowStudent student = participant.getStudent();
                    sheet.Cells[row, 1].Value = student.StudentId;
                    sheet.Cells[row, 2].Value = student.FirstName;
                    sheet.Cells[row, 3].Value = student.LastName;
                    for (int q = 0; q < questions.Count; q++)
                    {
                        // Null when the participant never answered this question.
                        FlowResponse response = questions[q].GetResponseByStudent(participant);
                        // A drawn answer gets an empty text cell because its picture is placed
                        // over the same cell below.
                        sheet.Cells[row, 4 + q].Value = response == null || drawn.ContainsKey(response) ? string.Empty : response.Response;
                        if (response != null && drawn.ContainsKey(response))
                        {
                            // The stored picture may be a data URL, so only the text after the
                            // first comma is decoded: "data:image/png;base64,XYZ" gives "XYZ".
                            // With no comma, IndexOf gives -1, so the whole text is decoded.
                            using (System.Drawing.Image picture = System.Drawing.Image.FromStream(new MemoryStream(Convert.FromBase64String(drawn[response].Substring(drawn[response].IndexOf(',') + 1)))))
                            {
                                // The name joins the row and the question index with an
                                // underscore, so each picture name differs, e.g. "answer2_0" for
                                // the first participant's first question.
                                OfficeOpenXml.Drawing.ExcelPicture cell = sheet.Drawings.AddPicture("answer" + row + "_" + q, picture);
                                // SetPosition counts rows and columns from zero, so row - 1 and 3
                                // + q put the picture's corner on the 1-based cell (row, 4 + q):
                                // row 2 with q 0 gives cell D2.
                                cell.SetPosition(row - 1, 0, 3 + q, 0);
                            }
                        }
                    }
                    // The session's own total for the participant; the Grade column shows the
                    // session's grade for this same number.
                    double score = session.GetUserTotalGrade(participant);
                    sheet.Cells[row, 4 + questions.Count].Value = score;
                    sheet.Cells[row, 5 + questions.Count].Value = session.GetGradeForScore(score);
                    row++;
                }
                package.SaveAs(new FileInfo(file));
            }
            log.Debug("Session exported to " + file);
            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// The mean of the participants' total grades; 0 for a session without participants.
        /// </summary>
        public static double getSessionAverageGrade(FlowSession session)
        {
            // Copied to a list so the empty case can be caught first, because Average on an empty
            // sequence throws InvalidOperationException.
            List<FlowParticipant> participants = session.Participants.Cast<FlowParticipant>().ToList();
            if (participants.Count == 0)
            {
                return 0;
            }
            // Totals of 6 and 8 give 7.
            return participants.Average(p => session.GetUserTotalGrade(p));
        }

        /// <summary>
        /// The page of the whole session: a summary, one table of answers a question and, when
        /// asked, each participant's own report. The menu type picks a plain page or one whose
        /// section titles fold their sections.
        /// </summary>
        public static string GetSessionHtmlReport(FlowSession session, HTMLType type, HTMLMenuType menu, string sessionId, string courseId, bool personalReports, bool images, Dictionary<FlowResponse, string> drawn = null)
        {
            List<FlowQuestion> questions = Questions(session);
            // Computed once and passed to every personal report, so all of them show the same
            // average.
            double average = getSessionAverageGrade(session);
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<!DOCTYPE html>");
            sb.AppendLine("<html><head><meta charset=\"utf-8\"/><title>" + Html(session.SessionName) + "</title>");
            if (menu == HTMLMenuType.JQUERY)
            {
                // An inline script with no library. On load, each h2 gets a click handler that
                // hides or shows the element right after it, which here is always the section div
                // written on the same line as that h2.
                sb.AppendLine("<script>window.onload=function(){var h=document.getElementsByTagName('h2');for(var i=0;i<h.length;i++){h[i].onclick=function(){var d=this.nextElementSibling;d.style.display=d.style.display=='none'?'':'none';};}};</script>");
            }
            sb.AppendLine("</head><body>");
            sb.AppendLine("<h1>" + Html(session.SessionName) + "</h1>");
            sb.AppendLine("<p>" + Html(session.SessionDescription) + "</p>");
            sb.AppendLine("<table class=\"summary\"><tr><td>" + Text("lms_participants", "Participants") + "</td><td>" + session.Participants.Count + "</td></tr>");
            sb.AppendLine("<tr><td>" + Text("lms_questions", "Questions") + "</td><td>" + questions.Count + "</td></tr>");
            // One decimal in the current culture, so the separator depends on the machine's
            // settings.
            sb.AppendLine("<tr><td>" + Text("lms_avg_score", "Average score") + "</td><td>" + average.ToString("0.0") + "</td></tr></table>");

            sb.AppendLine("<h2>" + Text("lms_questions", "Questions") + "</h2><div class=\"questions\">");
            foreach (FlowQuestion question in questions)
            {
                FlowQuestionDefinition definition = question.getQuestionDefinition();
                sb.AppendLine("<h3>" + Html(QuestionTitle(question)) + "</h3>");
                sb.AppendLine("<p>" + Html(definition.QuestionContent) + "</p>");
                if (images)
                {
                    // Only Image and Screenshot content gives a path or address to show. Any other
                    // type passes null, which getMoodleImageHTML turns into an empty text.
                    sb.AppendLine(getMoodleImageHTML(session, sessionId, courseId, definition.QuestionExtContentType == FlowContentType.Image || definition.QuestionExtContentType == FlowContentType.Screenshot ? definition.QuestionExtContent : null));
                }
                // Joins the display values of all correct answers: correct answers shown as A and
                // C give "A, C", and a question with none gives an empty text.
                string correct = string.Join(", ", definition.Answers.Where(a => a.IsCorrect).Select(a => a.DisplayValue));
                sb.AppendLine("<p>" + Text("lms_correct_answer", "Correct answer") + ": " + Html(correct) + "</p>");
                sb.AppendLine("<table class=\"answers\"><tr><th>" + Text("lms_participant", "Participant") + "</th><th>" + Text("lms_answer", "Answer") + "</th><th>" + Text("lms_score", "Score") + "</th></tr>");
                foreach (FlowParticipant participant in session.Participants)
                {
                    FlowResponse response = question.GetResponseByStudent(participant);
                    // A participant who did not answer gets no row in this table, while the
                    // personal report below still lists the question with an empty answer.
                    if (response == null)
                    {
                        continue;
                    }
                    // The teacher's grade replaces the automatic Value only when
                    // CorrectResponseByTeacher is set.
                    double value = response.CorrectResponseByTeacher ? response.TeacherValue : response.Value;
                    // Answer already returns HTML (an img tag or encoded text), so it is not
                    // encoded again; the name is encoded here.
                    sb.AppendLine("<tr><td>" + Html(Name(participant)) + "</td><td>" + Answer(response, drawn) + "</td><td>" + value.ToString("0.0") + "</td></tr>");
                }
                sb.AppendLine("</table>");
            }
            sb.AppendLine("</div>");

            if (personalReports)
            {
                sb.AppendLine("<h2>" + Text("lms_personal_reports", "Participants") + "</h2><div class=\"participants\">");
                foreach (FlowParticipant participant in session.Participants)
                {
                    sb.AppendLine(GetStudentHTMLReport(session, participant, average, drawn));
                }
                sb.AppendLine("</div>");
            }
            sb.AppendLine("</body></html>");
            return sb.ToString();
        }

        /// <summary>
        /// One participant's answers and grade beside the session average.
        /// </summary>
        public static string GetStudentHTMLReport(FlowSession session, FlowParticipant participant, double avgGrade, Dictionary<FlowResponse, string> drawn = null)
        {
            StringBuilder sb = new StringBuilder();
            // The same total the Excel export writes, printed here with the session's grade for it
            // in brackets.
            double score = session.GetUserTotalGrade(participant);
            sb.AppendLine("<div class=\"student\"><h3>" + Html(Name(participant)) + "</h3>");
            sb.AppendLine("<p>" + Text("lms_score", "Score") + ": " + score.ToString("0.0") + " (" + session.GetGradeForScore(score) + ") - " + Text("lms_avg_score", "Average score") + ": " + avgGrade.ToString("0.0") + "</p>");
            sb.AppendLine("<table><tr><th>" + Text("lms_questions", "Question") + "</th><th>" + Text("lms_answer", "Answer") + "</th><th>" + Text("lms_correct_answer", "Correct answer") + "</th></tr>");
            // Questions is sorted again for each participant, so these rows follow question number
            // like the other tables.
            foreach (FlowQuestion question in Questions(session))
            {
                FlowResponse response = question.GetResponseByStudent(participant);
                string correct = string.Join(", ", question.getQuestionDefinition().Answers.Where(a => a.IsCorrect).Select(a => a.DisplayValue));
                // A question without a response still gets a row, with an empty answer cell.
                sb.AppendLine("<tr><td>" + Html(QuestionTitle(question)) + "</td><td>" + (response == null ? string.Empty : Answer(response, drawn)) + "</td><td>" + Html(correct) + "</td></tr>");
            }
            sb.AppendLine("</table></div>");
            return sb.ToString();
        }

        /// <summary>
        /// The question's image for a report: a local image file travels inside the page, an
        /// address is linked; no image gives an empty text.
        /// </summary>
        public static string getMoodleImageHTML(FlowSession session, string sessionId, string courseId, string imageContent)
        {
            // Null and empty both give no tag, so callers can append the result without checking
            // it.
            if (string.IsNullOrEmpty(imageContent))
            {
                return string.Empty;
            }
            // The content is first tried as a local file path. Its extension becomes the MIME
            // subtype, so "photo.PNG" gives data:image/png, and the whole file is read and
            // Base64-encoded into the page.
            if (File.Exists(imageContent))
            {
                return "<img src=\"data:image/" + Path.GetExtension(imageContent).TrimStart('.').ToLowerInvariant() + ";base64," + Convert.ToBase64String(File.ReadAllBytes(imageContent)) + "\"/>";
            }
            // Content that is not an existing file is used as the address, HTML-encoded so that a
            // quote cannot end the src attribute.
            return "<img src=\"" + Html(imageContent) + "\"/>";
        }

        /// <summary>
        /// The pictures of the session's constructed answers (answer to Base64 image), asked of the
        /// exporter one at a time: the question's background first, then each answer, each waiting
        /// for the page's reply. A cancelled export stops asking.
        /// </summary>
        private static Dictionary<FlowResponse, string> DrawnAnswers(IExport exporter, FlowSession session)
        {
            // Holds only the answers that got a non-empty picture; both exports show any other
            // answer as text.
            Dictionary<FlowResponse, string> drawn = new Dictionary<FlowResponse, string>();
            // The exporter is tested inside the filter, so a null exporter selects no question and
            // the result is empty. Only constructed-response questions are drawn.
            foreach (FlowQuestion question in Questions(session).Where(q => exporter != null && q.getQuestionDefinition().QuestionType == QuestionType.ConstructedResponse))
            {
                // One event per question. The exporter's callbacks set it, on whatever thread they
                // run, and it is reset before each answer below.
                ManualResetEvent replied = new ManualResetEvent(false);
                // The answers are drawn over the background, so every answer request waits until
                // this reply has arrived.
                exporter.LoadBackgroundImage(question, () => replied.Set());
                if (!Replied(replied))
                {
                    // break only ends the question loop, so the pictures from earlier questions
                    // are still returned.
                    break;
                }
                List<FlowResponse> responses;
                // Copied under the same lock the session translator takes, so the waits below do
                // not hold the lock and the loop walks a list that cannot change under it.
                lock (question.StudentResponses)
                {
                    // The page draws nothing for an answer without text, and never replies.
                    responses = question.StudentResponses.Cast<FlowResponse>().Where(r => r.Response != null).ToList();
                }
                foreach (FlowResponse response in responses)
                {
                    string picture = null;
                    // The event is still set from the previous reply. Without this reset, WaitOne
                    // would return at once and picture would still be null.
                    replied.Reset();
                    // The callback stores the picture before it sets the event, so once Replied
                    // returns true the picture can be read.
                    exporter.GetResponseImage(response, image => { picture = image; replied.Set(); });
                    if (!Replied(replied))
                    {
                        // Cancelled while waiting for an answer: the pictures collected so far are
                        // returned.
                        return drawn;
                    }
                    if (!string.IsNullOrEmpty(picture))
                    {
                        drawn[response] = picture;
                    }
                }
            }
            return drawn;
        }

        private static bool Replied(ManualResetEvent replied)
        {
            // Waits in 100 ms steps, so a cancel is noticed within about 100 ms. There is no other
            // time limit, so with neither a reply nor a cancel this loop keeps waiting.
            while (!replied.WaitOne(100))
            {
                if (cancelled)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// An answer's cell: its drawn picture where there is one, else its text.
        /// </summary>
        private static string Answer(FlowResponse response, Dictionary<FlowResponse, string> drawn)
        {
            // drawn is null when a caller leaves the optional parameter out.
            if (drawn != null && drawn.ContainsKey(response))
            {
                string picture = drawn[response];
                // A full data URL is used as it is, and a bare Base64 text is given a PNG data
                // prefix.
                return "<img src=\"" + (picture.StartsWith("data:") ? picture : "data:image/png;base64," + picture) + "\"/>";
            }
            return Html(response.Response);
        }

        private static List<FlowQuestion> Questions(FlowSession session)
        {
            // Callers get a sorted copy to loop over, so none of them has to hold the session's
            // lock while it works.
            lock (session.Questions)
            {
                return session.Questions.Cast<FlowQuestion>().OrderBy(q => q.QuestionNumber).ToList();
            }
        }

        private static string QuestionTitle(FlowQuestion question)
        {
            string title = question.getQuestionDefinition().Stem;
            // Question 3 with the stem "Capital" gives "3. Capital"; an empty stem gives just "3".
            return question.QuestionNumber + (string.IsNullOrEmpty(title) ? string.Empty : ". " + title);
        }

        private static string Name(FlowParticipant participant)
        {
            FlowStudent student = participant.getStudent();
            // Trim removes the joining space when one part is missing, so first name "Ana" with no
            // last name gives "Ana".
            string name = (student.FirstName + " " + student.LastName).Trim();
            // With both name parts empty, the device id is shown instead, so the row still has a
            // label.
            return string.IsNullOrEmpty(name) ? participant.FlowDevice.DeviceId : name;
        }

        private static string Html(string text)
        {
            // Null becomes an empty text before encoding, so callers may pass fields that are not
            // set.
            return WebUtility.HtmlEncode(text ?? string.Empty);
        }

        private static string Text(string key, string fallback)
        {
            // A key that is missing or maps to empty text gives the English fallback.
            string text = ApplicationContainer.Instance.ResolveConcrete<ResourceManager>().GetString(key);
            return string.IsNullOrEmpty(text) ? fallback : text;
        }
    }
}
