using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using AlraNiaRelay;
using Xunit;

namespace Tests.Flow
{
    /// <summary>
    /// The Flow program's start, as its MainClass starts it, in its own process (tests/FlowStart):
    /// the main window shows MainView through the Spinnaker bridge in the web view with a session
    /// started, and the page's messages reach MainViewModel.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void MainWindowStartsASessionAndTakesMainViewCommandsFromThePage()
        {
            // The page first says it has its data (MainView's handleSpinnakerReady), as a loaded page does.
            string[] lines = Start("OnSpinnakerReady", "SetTfPage", "OpenUsersManagement", "OptionsViewModel.LoadLicenseInfo",
                "OptionsViewModel.OpenSettingsPanel");

            Assert.Contains("0 window=True Flow", lines);
            Assert.Contains(lines, l => l.StartsWith("0 view=MainView.html file://") && l.EndsWith("/MainView.html"));
            Assert.Contains("0 loaded=True", lines);
            Assert.Contains("0 session=Ready", lines);
            Assert.Contains("0 tfpage=False", lines);
            Assert.Contains("1 tfpage=False", lines);
            Assert.Contains("0 open=", lines);

            Assert.Contains("2 tfpage=True", lines);
            Assert.Contains("2 page=True", lines);
            // The windows of the users and the licence open with their views.
            Assert.Contains("3 open=UsersManagementView.html", lines);
            Assert.Contains("4 open=LicenseInfoView.html,UsersManagementView.html", lines);
            Assert.Contains("5 open=LicenseInfoView.html,SettingsView.html,UsersManagementView.html", lines);
        }

        [Fact]
        public void MinimizeGivesWayToThePadOfTheRunningQuestion()
        {
            // Three clickers join; two answer once the question runs.
            string[] lines = Start("OnSpinnakerReady", "clicker:C1:1", "clicker:C2:2", "clicker:C3:3", "OptionsViewModel.OpenSettingsPanel",
                "SettingsView.html/MinimizeUI=:true", "SettingsView.html/saveOptions", "SetTrueFalseQuestion", "ImpromptuStartQuestionFullScreen",
                "wait:3", "clicker:C1:1:1", "clicker:C2:2:2", "ExtendMinimiceView.html/ResponseGrid", "ExtendMinimiceView.html/QuestionStatistics",
                "close:ExtendMinimiceView.html", "Minimize");

            // With automatic minimize on, the started question minimizes the main window to the pad.
            Assert.Contains("10 session=Voting", lines);
            Assert.Contains("10 window=False Flow", lines);
            Assert.Contains("10 open=ExtendMinimiceView.html", lines);
            // Two of three answered: the pad shows the running time and 66 %; its commands open the
            // response grid and the statistics of the question.
            string running = lines.Single(l => l.StartsWith("12 pad="));
            Assert.Matches(@"^12 pad=00:01:\d\d 66%$", running);
            Assert.NotEqual(lines.Single(l => l.StartsWith("10 pad=")).Substring(7, 8), running.Substring(7, 8));
            Assert.Contains("13 open=ExtendMinimiceView.html,ResponseGridView.html", lines);
            Assert.Contains("13 grid=1=OneResponse,2=OneResponse,3=Pending", lines);
            Assert.Contains("14 open=ExtendMinimiceView.html,QuestionStatisticsView.html,ResponseGridView.html", lines);
            Assert.Contains("14 stats=True=1,False=1", lines);
            // Closing the pad restores the main window; the main view's Minimize gives way to the pad again.
            Assert.Contains("15 window=True Flow", lines);
            Assert.Contains("15 open=QuestionStatisticsView.html,ResponseGridView.html", lines);
            Assert.Contains("16 window=False Flow", lines);
            Assert.Contains("16 open=ExtendMinimiceView.html,QuestionStatisticsView.html,ResponseGridView.html", lines);
        }

        [Fact]
        public void AssistedRegistrationOpensItsWindowAndPairsEachPressWithTheStudentShown()
        {
            string roster = Path.Combine(Path.GetTempPath(), "flow-start-" + Guid.NewGuid().ToString("N") + ".csv");
            File.WriteAllLines(roster, new[] { "51;Kai;Orr", "52;Lia;Pym", "53;Max;Ray" });
            // Two clickers join once the roster is loaded; each key press comes while a student is shown.
            string[] lines = Start("OnSpinnakerReady", "OpenUsersManagement", "file:" + roster, "UsersManagementView.html/LoadFromCSV",
                "clicker:A00001:11", "clicker:A00002:12", "UsersManagementView.html/StartAssistedRegistry", "clicker:A00001:11:1",
                "AssistedRegistryView.html/GoToNextStudent", "clicker:A00002:12:2", "AssistedRegistryView.html/CloseAssistedRegistry");

            Assert.Contains("6 participants=A00001:11,A00002:12", lines);
            Assert.Contains("7 session=AssistedRegistration", lines);
            Assert.Contains("7 open=AssistedRegistryView.html,UsersManagementView.html", lines);
            Assert.Contains("8 participants=A00001:51,A00002:12", lines);
            Assert.Contains("10 participants=A00001:51,A00002:52", lines);
            Assert.Contains("11 session=Ready", lines);
            Assert.Contains("11 open=UsersManagementView.html", lines);
        }

        [Fact]
        public void PartialScreenshotOpensItsWindowAndACropStartsTheQuestion()
        {
            // A clicker joins, so a question can start; the teacher cancels the first screenshot and crops the second.
            string[] lines = Start("OnSpinnakerReady", "clicker:A00001:11", "SetMCQuestion", "ImpromptuStartQuestionPartialScreen",
                "PartialScreenshotView.html/OnViewReady", "PartialScreenshotView.html/DoCropCancel", "ImpromptuStartQuestionPartialScreen",
                "PartialScreenshotView.html/DoCropOperation:10,10,50,40,200,150");

            Assert.Contains("4 window=False Flow", lines);
            Assert.Contains("4 open=PartialScreenshotView.html", lines);
            Assert.Contains("6 window=True Flow", lines);
            Assert.Contains("6 open=", lines);
            Assert.Contains("6 questions=", lines);
            Assert.Contains("7 open=PartialScreenshotView.html", lines);
            Assert.Contains("8 window=True Flow", lines);
            Assert.Contains("8 session=Voting", lines);
            Assert.Contains("8 questions=1:impromptu", lines);
        }

        [Fact]
        public void ConstructedResponseReachesTwoVPadsAndTheirDrawingsAreExported()
        {
            string folder = Path.Combine(Path.GetTempPath(), "flow-start-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // The teacher saves over a file of that name; Flow writes it with the HTML extension.
            File.WriteAllText(Path.Combine(folder, "drawn"), string.Empty);
            using (RelayServer relay = new RelayServer(8080, Path.Combine(folder, "relay")))
            {
                relay.Start();
                // Two vPads join and draw; the results page draws each answer the export asks for.
                string[] lines = Start("OnSpinnakerReady", "vpad:P1", "vpad:P2", "wait:3", "SetCOQuestion", "CrQuestionViewModel.StartQuestion", "wait:5",
                    "vpad:P1:<shapes><shape/></shapes>", "vpad:P2:<shapes><shape/><shape/></shapes>", "QuestionLaunchViewModel.EndQuestion",
                    "PopUpViewModel.ClickAcceptButton", "OpenSessionManagement", "file:" + Path.Combine(folder, "drawn"),
                    "SessionResultsView.html/ExportResultsToHTML", "SessionResultsView.html/BackgroundImageLoadedExport",
                    "SessionResultsView.html/ResponseImageGenerated:data:image/png;base64,UDE=",
                    "SessionResultsView.html/ResponseImageGenerated:data:image/png;base64,UDI=", "wait:2");

                Assert.Contains("6 session=Voting", lines);
                // Both vPads got the question and the confirmation of their answer.
                Assert.Contains(lines, l => l.StartsWith("9 vpads=P1:") && l.Split(',').Length == 2 && l.Split(',').All(pad => pad.Contains("+QDEF") && pad.Contains("+ACF")));
                Assert.Contains("9 question=1 P1=<shapes><shape/></shapes>,P2=<shapes><shape/><shape/></shapes>", lines);
                Assert.Contains("12 session=Ready", lines);
                string html = File.ReadAllText(Path.Combine(folder, "drawn.html"));
                Assert.Contains("<tr><td>User anon name P1</td><td><img src=\"data:image/png;base64,UDE=\"/>", html);
                Assert.Contains("<tr><td>User anon name P2</td><td><img src=\"data:image/png;base64,UDI=\"/>", html);
            }
        }

        [Fact]
        public void BlackboardSignInRefusedOnceSucceedsOnTheRetryAndClosesItsWindow()
        {
            string[] lines;
            using (LmsServer.LmsHttpServer lms = new LmsServer.LmsHttpServer(new LmsServer.LmsData(System.Xml.Linq.XElement.Parse("<lms><teacher username='ann' password='secret'/></lms>"), null), 0))
            {
                lms.Start();
                lines = Start("OnSpinnakerReady", "OpenUsersManagement", "UsersManagementView.html/ConnectToLMS", "LMSConnectionView.html/setLmsServer:1",
                    "LMSConnectionView.html/ServerURL=:" + lms.BaseUrl, "LMSConnectionView.html/UserName=:nobody", "LMSConnectionView.html/Password=:secret",
                    "LMSConnectionView.html/ConnectToLMS", "wait:5", "LMSConnectionView.html/UserName=:ann", "LMSConnectionView.html/ConnectToLMS", "wait:5");
            }

            // The unknown user is refused and the connection window stays for the retry; the retry signs in,
            // the window closes and the course choice opens.
            Assert.Contains("9 open=LMSConnectionView.html,UsersManagementView.html", lines);
            Assert.Contains("12 open=LMSConnectionGroupsView.html,UsersManagementView.html", lines);
        }

        [Fact]
        public void SessionSavedAsAnFlsNameKeepsThatName()
        {
            string folder = Path.Combine(Path.GetTempPath(), "flow-save-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Start("OnSpinnakerReady", "OpenSessionManagement", "file:" + Path.Combine(folder, "s1.fls"), "SessionResultsView.html/SaveSession", "wait:5");

            Assert.Equal(new[] { "s1.fls" }, Directory.GetFiles(folder).Select(Path.GetFileName));
        }

        internal static string[] Start(params string[] commands)
        {
            // As scripts/start-flow.sh starts Flow: with the UDisks stand-in on a private system bus.
            string bus = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "scripts", "udisks-bus.sh");
            ProcessStartInfo start = new ProcessStartInfo("bash", "\"" + bus + "\" mono FlowStart.exe " + string.Join(" ", commands))
            {
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            // Flow saves its settings in the user's data folder: each start keeps them in one of its own.
            start.EnvironmentVariables["XDG_DATA_HOME"] = Path.Combine(Path.GetTempPath(), "flow-data-" + Guid.NewGuid().ToString("N"));
            using (Process process = Process.Start(start))
            {
                var error = process.StandardError.ReadToEndAsync();
                var output = process.StandardOutput.ReadToEndAsync();
                if (!process.WaitForExit(120000))
                {
                    process.Kill();
                    Assert.Fail("FlowStart did not end");
                }
                string[] lines = output.Result.Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
                Assert.True(lines.Any(l => l.StartsWith(commands.Length + " ")), output.Result + error.Result);
                return lines;
            }
        }
    }
}
