using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using AlraNiaRelay;
using DeviceManagerStandIn;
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
        public void AssistedRegistrationOpensItsWindowAndPairsEachPressWithTheStudentShown()
        {
            string roster = Path.Combine(Path.GetTempPath(), "flow-start-" + Guid.NewGuid().ToString("N") + ".csv");
            File.WriteAllLines(roster, new[] { "51;Kai;Orr", "52;Lia;Pym", "53;Max;Ray" });
            using (DeviceManagerServer clickers = new DeviceManagerServer())
            {
                clickers.Start();
                // Two clickers join once the roster is loaded; each key press comes while a student is shown.
                string[] lines = Start(step =>
                {
                    if (step == 4) { clickers.FeedJoin("A00001", "11"); clickers.FeedJoin("A00002", "12"); }
                    if (step == 6) clickers.FeedVote("A00001", "11", "1");
                    if (step == 8) clickers.FeedVote("A00002", "12", "2");
                }, "OnSpinnakerReady", "OpenUsersManagement", "file:" + roster, "UsersManagementView.html/LoadFromCSV", "wait:6",
                    "UsersManagementView.html/StartAssistedRegistry", "wait:4", "AssistedRegistryView.html/GoToNextStudent", "wait:4",
                    "AssistedRegistryView.html/CloseAssistedRegistry");

                Assert.Contains("5 participants=A00001:11,A00002:12", lines);
                Assert.Contains("6 session=AssistedRegistration", lines);
                Assert.Contains("6 open=AssistedRegistryView.html,UsersManagementView.html", lines);
                Assert.Contains("7 participants=A00001:51,A00002:12", lines);
                Assert.Contains("9 participants=A00001:51,A00002:52", lines);
                Assert.Contains("10 session=Ready", lines);
                Assert.Contains("10 open=UsersManagementView.html", lines);
            }
        }

        [Fact]
        public void PartialScreenshotOpensItsWindowAndACropStartsTheQuestion()
        {
            using (DeviceManagerServer clickers = new DeviceManagerServer())
            {
                clickers.Start();
                // A clicker joins, so a question can start; the teacher cancels the first screenshot and crops the second.
                string[] lines = Start(step => { if (step == 1) clickers.FeedJoin("A00001", "11"); }, "OnSpinnakerReady", "wait:4",
                    "SetMCQuestion", "ImpromptuStartQuestionPartialScreen", "PartialScreenshotView.html/OnViewReady", "PartialScreenshotView.html/DoCropCancel",
                    "ImpromptuStartQuestionPartialScreen", "PartialScreenshotView.html/DoCropOperation:10,10,50,40,200,150");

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

        private static string[] Start(params string[] commands)
        {
            return Start(null, commands);
        }

        /// <summary>Starts FlowStart with the commands; afterStep plays the devices once a step's report has begun.</summary>
        private static string[] Start(Action<int> afterStep, params string[] commands)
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
            using (Process process = Process.Start(start))
            {
                var error = process.StandardError.ReadToEndAsync();
                var output = new System.Text.StringBuilder();
                process.OutputDataReceived += (o, e) =>
                {
                    lock (output) output.AppendLine(e.Data);
                    string[] words = (e.Data ?? "").Split(' ');
                    if (afterStep != null && words.Length > 1 && words[1].StartsWith("window=")) afterStep(int.Parse(words[0]));
                };
                process.BeginOutputReadLine();
                if (!process.WaitForExit(120000))
                {
                    process.Kill();
                    Assert.Fail("FlowStart did not end");
                }
                process.WaitForExit();
                string[] lines = output.ToString().Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
                Assert.True(lines.Any(l => l.StartsWith(commands.Length + " ")), output + error.Result);
                return lines;
            }
        }
    }
}
