using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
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
