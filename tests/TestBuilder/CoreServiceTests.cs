/*
 * Drives question content editing, help, window controls, printing, homework publishing and the
 * language option through the shared TestBuilder. Each test calls view-model members by path on
 * the main page and on the content editor page. Work that finishes later on another thread, such
 * as the help opener, printing and uploads, is polled with WaitFor. Tests that change process-wide
 * state (PATH, the thread culture, a router handler, the saved language) restore it in finally
 * blocks, so later tests in the collection start from the usual state. One test runs a real
 * HomeworkHttpServer on the port that the "#local" connection names.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Xml.Linq;
using FlowDomain;
using garviNo.FlowUtils.Services;
using garviNo.TestBuilder.Messages;
using garviNo.TestBuilder.Services;
using garviNo.TestBuilder.ViewModels;
using HomeworkServer;
using Xunit;

namespace Tests.TestBuilder
{
    /// <summary>Question content, printing, homework publishing and the language option.</summary>
    [Collection("TestBuilder")]
    public class CoreServiceTests
    {
        private readonly CoreTestBuilder tb = CoreTestBuilder.Started;

        private FlowQuestionDefinition FirstQuestion
        {
            get { return tb.Controller.GetTestDefinition().QuestionDefinitions[0]; }
        }

        /// <summary>
        /// The condition is polled every 50 ms for up to 20 seconds and then asserted once more. A
        /// timeout fails the test rather than hanging it, and a condition that turns true at the
        /// last moment still passes.
        /// </summary>
        private static void WaitFor(Func<bool> done)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!done() && clock.Elapsed < TimeSpan.FromSeconds(20))
            {
                Thread.Sleep(50);
            }
            Assert.True(done());
        }

        [Fact]
        public void ContentEditorSavesTextPictureAndVideo()
        {
            tb.GivePictureToFirstQuestion();

            // After the picture is given, the main page must no longer be blocked.
            Assert.False(tb.Main.IsMainBlocked);
            Assert.Equal(FlowContentType.Text, FirstQuestion.QuestionContentType);
            Assert.Equal("<b>Which river is this?</b>", FirstQuestion.QuestionContent);
            Assert.Equal(FlowContentType.Image, FirstQuestion.QuestionExtContentType);
            // The editor's default picture quality halves the picture.
            using (Image saved = Image.FromFile(FirstQuestion.QuestionExtContent))
            {
                Assert.Equal(new Size(32, 24), saved.Size);
            }

            tb.MainPage.Call("MainContainterViewModel.QuestionMCVM.OpenSetUpContentClick");
            tb.EditorPage.Call("SetQuesitonContentType", TBContentEditorViewModel.CTYT.ToString());
            // The YouTube box refuses a URL that is not a YouTube watch address. A valid watch URL
            // then saves only its video id.
            Assert.NotNull(tb.EditorPage.TrySet("ContentUrlYTVM.ContentURL", "https://www.example.org/page"));
            tb.EditorPage.Set("ContentUrlYTVM.ContentURL", "https://www.youtube.com/watch?v=abcdefghijk");
            tb.EditorPage.Call("SaveChanges");
            Assert.Equal(FlowContentType.YOUTUBEURL, FirstQuestion.QuestionExtContentType);
            Assert.Equal("abcdefghijk", FirstQuestion.QuestionExtContent);

            tb.MainPage.Call("MainContainterViewModel.QuestionMCVM.OpenSetUpContentClick");
            tb.EditorPage.Call("SetQuesitonContentType", TBContentEditorViewModel.CTURL.ToString());
            tb.EditorPage.Set("ContentUrlVM.ContentURL", "www.example.org/rivers");
            tb.EditorPage.Call("SaveChanges");
            Assert.Equal(FlowContentType.HTMLURL, FirstQuestion.QuestionExtContentType);
            Assert.Equal("http://www.example.org/rivers", FirstQuestion.QuestionExtContent);

            tb.MainPage.Call("MainContainterViewModel.QuestionMCVM.OpenSetUpContentClick");
            tb.EditorPage.Call("SetQuesitonContentType", TBContentEditorViewModel.CTIMAGE.ToString());
            tb.EditorPage.Call("ContentImageVM.ImportImageFromGalleryClick");
            // Gallery entries are matched by the name prefix, and the saved content keeps the file
            // name circle.png.
            string circle = tb.Editor.ContentImageVM.GalleryImagePaths.First(i => i.Name.StartsWith("circle")).Name;
            tb.EditorPage.Call("ContentImageVM.selectGalleryImage", circle);
            tb.EditorPage.Call("ContentImageVM.AcceptGalleryImage");
            tb.EditorPage.Call("SaveChanges");
            Assert.Equal(FlowContentType.Image, FirstQuestion.QuestionExtContentType);
            Assert.Equal("circle.png", Path.GetFileName(FirstQuestion.QuestionExtContent));
        }

        [Fact]
        public void HelpOpensTheUserGuideThroughTheDesktopOpener()
        {
            // The desktop opener the Help command starts: a stand-in xdg-open that writes down what
            // it was asked to open.
            string folder = Path.Combine(Path.GetTempPath(), "tbcore-opener-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string opened = Path.Combine(folder, "opened");
            string opener = Path.Combine(folder, "xdg-open");
            // The script writes its first argument with printf '%s', which adds no newline, so the
            // file holds exactly the path it was asked to open.
            File.WriteAllText(opener, "#!/bin/sh\nprintf '%s' \"$1\" > '" + opened + "'\n");
            // The script must be executable before PATH lookup can run it.
            Process.Start("chmod", "+x " + opener).WaitForExit();
            string path = Environment.GetEnvironmentVariable("PATH");
            // Putting the folder first makes this xdg-open win over any system one. The separator
            // is ':' because this is a Unix-style PATH.
            Environment.SetEnvironmentVariable("PATH", folder + ":" + path);
            try
            {
                tb.MainPage.Call("HelpClick");
                // The redirect creates the file before writing to it, so the test waits for
                // content, not just for the file to exist.
                WaitFor(() => File.Exists(opened) && new FileInfo(opened).Length > 0);
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
            }
            string guide = File.ReadAllText(opened);
            Assert.Equal("user_guide.pdf", Path.GetFileName(guide));
            // The opened path must point at a real file that starts with the PDF header.
            Assert.StartsWith("%PDF", File.ReadAllText(guide));
        }

        [Fact]
        public void WindowControlsReachTheWindows()
        {
            var sent = new System.Collections.Generic.List<garviNo.FlowUtils.EventWindows>();
            // The handler records every window event that goes through the router, so the test can
            // later check which window controls were sent.
            Action<EventWindowsMainWindowMessage> window = msg => sent.Add(msg.EventW);
            tb.Router.AddHandler(window);
            try
            {
                tb.NewTest();
                tb.MainPage.Call("MainContainterViewModel.AddQuestion");
                tb.MainPage.Call("MinimizeApp");
                tb.MainPage.Call("MaximizeApp");
                tb.MainPage.Call("CloseApp");
                // Because the test has unsaved changes, CloseApp shows a popup instead of closing,
                // and cancelling it keeps the app open.
                Assert.True(tb.Main.PopupViewModel.Show);
                Assert.StartsWith("The test \"New test\" has unsaved changes.", tb.Main.PopupViewModel.ContentMessage);
                tb.MainPage.Call("PopupViewModel.ClickCancelButton");
                Assert.False(tb.Main.PopupViewModel.Show);
            }
            finally
            {
                tb.Router.RemoveHandler(window);
            }
            // Only minimise and maximise arrive; the cancelled close sends no window event.
            Assert.Equal("Minimice Maximice", string.Join(" ", sent));
        }

        [Fact]
        public void PrintWritesTheTestAsHtmlWithPageBreaks()
        {
            tb.NewTest();
            tb.MainPage.Call("MainContainterViewModel.AddQuestion");
            tb.MainPage.Call("MainContainterViewModel.AddQuestion");
            Assert.True(tb.Main.PrintAvailable);
            // The count is taken first so that WaitFor waits for a newly printed file, not an
            // older one.
            int printed = tb.Printer.Printed.Count;

            tb.MainPage.Call("PrintOptionsClick");
            // A break after every question gives three questions with two page-break markers. The
            // split produces three pieces, and 3 minus 1 is 2.
            tb.MainPage.Call("PrintAssistantVM.SelectPageBreak", "1");
            tb.MainPage.Call("PrintAssistantVM.SelectPictureSize", "50%");
            tb.MainPage.Call("PrintAssistantVM.PrintAction");

            WaitFor(() => tb.Printer.Printed.Count > printed);
            string html = File.ReadAllText(tb.Printer.Printed.Last());
            Assert.Contains("Question 1", html);
            Assert.Contains("Question 3", html);
            Assert.Equal(2, html.Split(new[] { "page-break-after:always" }, StringSplitOptions.None).Length - 1);
            Assert.False(tb.Main.PrintAssistantVM.ShowAssistant);
        }

        [Fact]
        public void HomeworkIsPublishedToTheHomeworkServer()
        {
            string data = Path.Combine(Path.GetTempPath(), "tbcore-hw-" + Guid.NewGuid().ToString("N"));
            // The server chosen by a "#local" ending on the homework prefix, from the code's settings.
            int port = new Uri(URLUtils.UrlHomeworkConnetions["#local"]).Port;
            using (HomeworkHttpServer server = new HomeworkHttpServer(data, port))
            {
                server.Start();
                tb.GivePictureToFirstQuestion();
                tb.MainPage.Call("PublishHomeworkClick");
                TBHomeworkViewModel homework = tb.Main.HomeworkVM;
                tb.MainPage.Set("HomeworkVM.TeacherName", "Ann");
                tb.MainPage.Set("HomeworkVM.TeacherEmail", "ann@school.test");
                // The "#local" ending on the prefix selects the local homework connection.
                tb.MainPage.Set("HomeworkVM.HwIdPrefix", "GEO#local");
                tb.MainPage.Set("HomeworkVM.Password", "secret1");
                // The upload button asks the page for the picked date, which answers with SetDatePicker.
                tb.MainPage.Call("HomeworkVM.StartHomeworkUpload");
                tb.MainPage.Call("HomeworkVM.SetDatePicker", "2030-05-01 10:00");
                tb.MainPage.Call("HomeworkVM.StartHomeworkUpload2");
                WaitFor(() => !homework.UploadInProgress);

                // The server keeps each homework in a folder named by its id, so exactly one
                // folder means exactly one upload, and the status must end with that id.
                string id = Directory.GetDirectories(data).Select(Path.GetFileName).Single();
                Assert.Equal("Upload completed. " + id, homework.Status);
                string folder = Path.Combine(data, id);
                Assert.Equal("ann@school.test", (string)XElement.Load(Path.Combine(folder, "homework.xml")).Element("InstructorEmail"));
                Assert.True(File.Exists(Path.Combine(folder, "completed")));
                XElement question = XElement.Load(Path.Combine(folder, "test.xml")).Descendants("Question").Single();
                Assert.Equal("ImageURL", (string)question.Element("QuestionExtContentType"));
                // The question's content is now a URL served by the server. The downloaded picture
                // is 24 pixels high, the same height as the saved picture.
                byte[] picture = new WebClient().DownloadData((string)question.Element("QuestionExtContent"));
                using (Image served = Image.FromStream(new MemoryStream(picture)))
                {
                    Assert.Equal(24, served.Height);
                }
            }
        }

        [Fact]
        public void HomeworkUploadWithNoServerSaysSo()
        {
            tb.NewTest();
            tb.MainPage.Call("PublishHomeworkClick");
            TBHomeworkViewModel homework = tb.Main.HomeworkVM;
            tb.MainPage.Set("HomeworkVM.TeacherEmail", "ann@school.test");
            tb.MainPage.Set("HomeworkVM.HwIdPrefix", "GEO#local");
            tb.MainPage.Set("HomeworkVM.Password", "secret1");
            tb.MainPage.Call("HomeworkVM.StartHomeworkUpload2");
            WaitFor(() => !homework.UploadInProgress);

            // No server is started here, so the upload must end with the connection-failure
            // status.
            Assert.Equal("Cannot connect to the homework server.", homework.Status);
        }

        [Fact]
        public void DefaultDeadlineIsTakenBackInAFinnishCulture()
        {
            // The current culture is kept so the finally block can restore it for later tests.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // Finnish writes times as 10.00.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("fi-FI");
            try
            {
                tb.NewTest();
                tb.MainPage.Call("PublishHomeworkClick");
                TBHomeworkViewModel homework = tb.Main.HomeworkVM;
                // The page's date box starts with the default deadline and sends it back unchanged;
                // the call fails if the program cannot read its own deadline.
                string deadline = homework.GetDateLimit;
                tb.MainPage.Call("HomeworkVM.SetDatePicker", deadline);
                // The deadline must survive the round trip through SetDatePicker unchanged.
                Assert.Equal(deadline, homework.DateLimit);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void LanguageIsSavedAndEveryViewModelReloadsItsStrings()
        {
            TBMainOptionsViewModel options = tb.Main.MainOptionsVM;
            tb.MainPage.Call("OptionsClick");
            // Stale values are planted first, so the asserts can show that both view models
            // reloaded their strings.
            tb.Main.TextNewTest = "stale";
            tb.Editor.TextPreview = "stale";
            try
            {
                // The locale with value 1 is es-ES, as the asserts check.
                tb.MainPage.Call("MainOptionsVM.setNewLanguage", options.AvailableLocales.First(l => l.Value == 1).Key);
                tb.MainPage.Call("MainOptionsVM.saveProperties");

                Assert.Equal("es-ES", TBGlobalConfig.getLocale());
                Assert.Equal("es-ES", Thread.CurrentThread.CurrentUICulture.Name);
                // TextNewTest no longer holds "stale", which shows the main view model reloaded
                // its strings.
                Assert.Equal("New test", tb.Main.TextNewTest);
                Assert.NotEqual("stale", tb.Editor.TextPreview);
                Assert.False(options.ShowOptionsPopup);
            }
            finally
            {
                // Switching back to value 0 restores en-US for the later tests in the collection.
                tb.MainPage.Call("MainOptionsVM.setNewLanguage", options.AvailableLocales.First(l => l.Value == 0).Key);
                tb.MainPage.Call("MainOptionsVM.saveProperties");
            }
            Assert.Equal("en-US", TBGlobalConfig.getLocale());
        }
    }
}
