using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests.Desktop
{
    /// <summary>
    /// The Desktop program's start, as its MainClass starts it, in its own process (tests/DesktopStart)
    /// with a fresh HOME: the local database is created and the services start, in trial mode.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void StartCreatesTheDatabaseAndStartsTheServicesInTrialMode()
        {
            string[] lines = Run(NewHome());

            Assert.Contains("window=True Desktop", lines);
            Assert.Contains("database=True", lines);
            Assert.Contains("licensed=True", lines);
            Assert.Contains("trial=True", lines);
        }

        /// <summary>A fresh HOME for one or more Desktop runs, so runs share no ~/.Cornerstone data.</summary>
        public static string NewHome()
        {
            string home = Path.Combine(Path.GetTempPath(), "desktop-home-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            return home;
        }

        /// <summary>Starts Desktop with HOME at home, runs the named scenarios and returns the printed lines.</summary>
        public static string[] Run(string home, params string[] scenarios)
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", "DesktopStart.exe " + string.Join(" ", scenarios.Select(s => "\"" + s + "\"")))
            {
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            start.EnvironmentVariables["HOME"] = home;
            using (Process process = Process.Start(start))
            {
                var error = process.StandardError.ReadToEndAsync();
                var output = process.StandardOutput.ReadToEndAsync();
                if (!process.WaitForExit(120000))
                {
                    process.Kill();
                    Assert.Fail("DesktopStart did not end");
                }
                string[] lines = output.Result.Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
                Assert.True(lines.Contains("done=" + scenarios.Length), output.Result + error.Result);
                return lines;
            }
        }
    }
}
