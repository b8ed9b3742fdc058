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
            string[] lines = Start("SetTfPage", "OpenUsersManagement");

            Assert.Contains("0 window=True Flow", lines);
            Assert.Contains(lines, l => l.StartsWith("0 view=MainView.html file://") && l.EndsWith("/MainView.html"));
            Assert.Contains("0 loaded=True", lines);
            Assert.Contains("0 session=Ready", lines);
            Assert.Contains("0 tfpage=False", lines);
            Assert.Contains("0 users=False ", lines);

            Assert.Contains("1 tfpage=True", lines);
            Assert.Contains("1 page=True", lines);
            // The users management window opens with its view.
            Assert.Contains("2 users=True UsersManagementView.html", lines);
        }

        private static string[] Start(params string[] commands)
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
                Assert.True(lines.Any(l => l.StartsWith("2 ")), output.Result + error.Result);
                return lines;
            }
        }
    }
}
