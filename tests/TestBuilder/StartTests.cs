using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Tests.TestBuilder
{
    /// <summary>
    /// The TestBuilder program's start, as MainClass starts it, in its own process
    /// (tests/TestBuilderStart): the main window shows TBMainView through the Spinnaker bridge in
    /// the web view, with the default test, and the page's messages reach TBMainViewModel.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void MainWindowShowsTheDefaultTestAndTakesMainViewCommandsFromThePage()
        {
            string saved = Path.Combine(Path.GetTempPath(), "tbstart-" + Guid.NewGuid().ToString("N"));
            string q = "MainContainterViewModel.QuestionMCVM.";
            // The penalty list sends the chosen item's value, the last row's down arrow its own place.
            string[] lines = Start("OnSpinnakerReady", "MainContainterViewModel.AddQuestion", "NewTestClick", "PopupViewModel.ClickAcceptButton",
                q + "setMCCorrectAnswer:A", q + "setMCCorrectAnswer:B", q + "setQuestionPenalty:25",
                "SaveTestClick", "file:" + saved, "TestPropsVM.saveProperties", "PopupViewModel.ClickAcceptButton", "MainContainterViewModel.AddQuestion",
                "MainContainterViewModel.ChangeQuestionOrder:{MainContainterViewModel.QuestionVMList[1].QuestionGuid}&1");

            Assert.Contains("0 window=True TestBuilder", lines);
            Assert.Contains(lines, l => l.StartsWith("0 view=TBMainView.html file://") && l.EndsWith("/TBMainView.html"));
            Assert.Contains("0 loaded=True", lines);
            Assert.Contains("0 types=MultipleChoice", lines);
            Assert.Contains("0 listed=1", lines);
            Assert.Contains("0 page=1", lines);

            // The page's ready call asks the main window for an event it must know.
            Assert.Contains("1 errors=0", lines);
            Assert.Contains("2 questions=2", lines);
            Assert.Contains("2 page=2", lines);
            // The test is no longer saved, so a new test asks first.
            Assert.Contains("3 popup=True", lines);
            Assert.Contains("3 questions=2", lines);
            Assert.Contains("4 popup=False", lines);
            Assert.Contains("4 types=MultipleChoice", lines);
            Assert.Contains("4 page=1", lines);
            Assert.Contains("4 errors=0", lines);

            // The new test's question: the right answer chosen, A and then B, and a penalty from the list.
            Assert.Contains("5 answers=A/A/True/100|B/B/False/0", lines);
            Assert.Contains("6 answers=A/A/False/0|B/B/True/100", lines);
            Assert.Contains("7 penalty=25", lines);
            Assert.Contains("7 errors=0", lines);
            XDocument file = XDocument.Load(saved + ".fll");
            File.Delete(saved + ".fll");
            Assert.Equal(new[] { "A=false", "B=true" }, file.Descendants("Answers").Elements().Select(a => a.Element("Answer").Value + "=" + a.Element("IsCorrect").Value));
            Assert.Equal("25", file.Descendants("Penalty").Single().Value);
            // The last row's down arrow leaves the order as it is.
            Assert.Contains("12 order=Question 1,Question 2", lines);
            Assert.Contains("13 order=Question 1,Question 2", lines);
            Assert.Contains("13 errors=0", lines);
        }

        internal static string[] Start(params string[] commands)
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", "TestBuilderStart.exe " + string.Join(" ", commands))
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
                    Assert.Fail("TestBuilderStart did not end");
                }
                string[] lines = output.Result.Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
                Assert.True(lines.Any(l => l.StartsWith(commands.Length + " ")), output.Result + error.Result);
                return lines;
            }
        }
    }
}
