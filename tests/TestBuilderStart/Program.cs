using System;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using Gtk;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Spinnaker.Core;
using garviNo.Cornerstone.Configuration;
using garviNo.TestBuilder;
using garviNo.TestBuilder.Services;
using garviNo.TestBuilder.ViewModels;

namespace TestBuilderStart
{
    /// <summary>
    /// Starts the TestBuilder as MainClass does (GTK, command line, MainWindow) and runs the main
    /// loop until the main view has loaded in the web view. Then it plays the page: each argument is
    /// a view-model command the page sends ("Path.Method" or "Path.Method:argument", or "Path=value" to set a
    /// property), as the page's title message; "{json.path}" in a command is the value the page holds
    /// there (e.g. a row's QuestionGuid). "file:PATH" answers the next save dialog with PATH. After the start and after
    /// each command it prints what the program shows, as "step name=value" lines.
    /// </summary>
    internal static class Program
    {
        private static int messages;
        private static int errors;

        private static int Main(string[] args)
        {
            Application.Init();
            TBApplication.RetrieveCommandLineArgs();
            MainWindow win = new MainWindow();
            win.Show();
            // Page messages the bridge cannot carry out are logged as errors; they are counted.
            Action<SpinnakerLogLevel, string, Exception> logged = SpinnakerConfiguration.CurrentConfig.LogHandler;
            SpinnakerConfiguration.CurrentConfig.LogHandler = (level, text, ex) =>
            {
                if (level >= SpinnakerLogLevel.ERROR)
                {
                    errors++;
                }
                logged?.Invoke(level, text, ex);
            };
            RunLoop(() => win.Bridge != null && win.Bridge.PageLoaded, 60);
            Report(0, win);

            for (int i = 0; i < args.Length; i++)
            {
                args[i] = Regex.Replace(args[i], @"\{([^}]+)\}", m => (string)PageModel(win).SelectToken(m.Groups[1].Value));
                string[] command = args[i].Split(new[] { ':' }, 2);
                if (command[0] == "file")
                {
                    AnswerFileDialog(command[1]);
                    Report(i + 1, win);
                    continue;
                }
                JObject message = new JObject { ["call"] = command[0], ["args"] = new JArray(command.Skip(1).ToArray()) };
                // "Path=value" sets a bound property, as the page does when the user types.
                string[] set = args[i].Split(new[] { '=' }, 2);
                if (set.Length == 2 && !set[0].Contains(":"))
                {
                    message = new JObject { ["set"] = set[0], ["value"] = set[1] };
                }
                messages++;
                win.WebView.RaisePageTitle("spinnaker:" + messages + ":" + message.ToString(Formatting.None));
                RunLoop(() => false, 1);
                // A homework upload the command started is waited out.
                RunLoop(() => !(((TBMainViewModel)win.ViewModel).HomeworkVM?.UploadInProgress ?? false), 30);
                Report(i + 1, win);
            }
            Console.Out.Flush();
            Environment.Exit(0);
            return 0;
        }

        /// <summary>Runs the GTK main loop until done, or for at most the given seconds.</summary>
        private static void RunLoop(Func<bool> done, double seconds)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!done() && clock.Elapsed.TotalSeconds < seconds)
            {
                while (Application.EventsPending())
                {
                    Application.RunIteration(false);
                }
                System.Threading.Thread.Sleep(20);
            }
        }

        /// <summary>The next save dialog the program runs gets the path typed in and its Save pressed.</summary>
        private static void AnswerFileDialog(string path)
        {
            GLib.Timeout.Add(100, () =>
            {
                FileChooserDialog dialog = Window.ListToplevels().OfType<FileChooserDialog>().FirstOrDefault(d => d.Visible);
                if (dialog == null) return true;
                if (dialog.Filename != path)
                {
                    dialog.SetCurrentFolder(System.IO.Path.GetDirectoryName(path));
                    dialog.CurrentName = System.IO.Path.GetFileName(path);
                    return true;
                }
                dialog.Respond(ResponseType.Ok);
                return false;
            });
        }

        private static void Report(int step, MainWindow win)
        {
            TBMainViewModel main = (TBMainViewModel)win.ViewModel;
            var test = ApplicationContainer.Instance.ResolveConcrete<MainController>().GetTestDefinition();
            Print(step, "window", win.Visible + " " + win.Title);
            Print(step, "view", win.Bridge.View + " " + win.WebView.Uri);
            Print(step, "loaded", win.Bridge.PageLoaded);
            Print(step, "questions", test.QuestionDefinitions.Count);
            Print(step, "types", string.Join(",", test.QuestionDefinitions.Select(q => q.QuestionType)));
            Print(step, "listed", main.MainContainterViewModel.QuestionVMList.Count());
            Print(step, "popup", main.PopupViewModel.Show);
            Print(step, "errors", errors);
            Print(step, "homework", main.HomeworkVM?.Status);
            Print(step, "answers", string.Join("|", test.QuestionDefinitions[0].Answers.Select(a => a.Answer + "/" + a.DisplayValue + "/" + a.IsCorrect + "/" + a.PercentValue)));
            Print(step, "penalty", test.QuestionDefinitions[0].Penalty);
            Print(step, "order", string.Join(",", test.QuestionDefinitions.Select(q => q.Stem)));
            Print(step, "page", PageModel(win)?.SelectToken("MainContainterViewModel.QuestionVMList")?.Count() ?? -1);
        }

        /// <summary>The view model as the page holds it: the last whole model with the updates sent since.</summary>
        private static JToken PageModel(MainWindow win)
        {
            JToken model = null;
            foreach (string script in win.WebView.ExecutedScripts)
            {
                string inner = script.Substring(script.IndexOf('(') + 1).TrimEnd(';').TrimEnd(')');
                if (script.StartsWith("spinnaker.load("))
                {
                    model = JToken.Parse(inner);
                }
                else if (script.StartsWith("spinnaker.update(") && model != null)
                {
                    JArray update = JArray.Parse("[" + inner + "]");
                    string[] path = ((string)update[0]).Split('.');
                    JToken owner = model;
                    for (int i = 0; i < path.Length - 1 && owner != null; i++)
                    {
                        owner = owner is JArray ? owner[int.Parse(path[i])] : owner[path[i]];
                    }
                    if (owner is JObject)
                    {
                        owner[path[path.Length - 1]] = update[1];
                    }
                }
            }
            return model;
        }

        private static void Print(int step, string name, object value)
        {
            Console.WriteLine(step + " " + name + "=" + value);
        }
    }
}
