using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Gtk;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using FlowLinux;
using FlowDomain;
using garviNo.Cornerstone.Configuration;
using garviNo.Flow;
using garviNo.Flow.Services;
using garviNo.Flow.ViewModels;
using DeviceManagerStandIn;
using VoteLinkHandler;

namespace FlowStart
{
    /// <summary>
    /// Starts Flow as its MainClass does (GTK, FlowMainWindow) and runs the main loop until the main
    /// view has loaded in the web view. Then it plays the page: each argument is a view-model command
    /// the page sends ("Path.Method" or "Path.Method:argument"), as the page's title message, or a value
    /// the page sets ("Path=:value"); a command "View.html/Path.Method" goes to the open window of that
    /// view. Other arguments play the user and the devices: "file:PATH" answers the next file dialog with
    /// PATH, "vpad:ID" joins a vPad through the relay (with ID as its student id), "vpad:ID:ANSWER" answers the
    /// last question the vPad was sent, "clicker:SERIAL:PAD" joins a clicker through the Device Manager stand-in (started before
    /// Flow, on its port), "clicker:SERIAL:PAD:ANSWER" answers the open question, "link:" opens the
    /// vote:// link on the clipboard with the link handler, "wait:SECONDS" runs the main loop,
    /// "close:View.html" closes that view's window. After the start and after each command it prints what
    /// the program shows, as "step name=value" lines.
    /// </summary>
    internal static class Program
    {
        private static int messages;
        private static readonly Dictionary<string, Tests.Flow.ClassroomVPad> vpads = new Dictionary<string, Tests.Flow.ClassroomVPad>();
        private static readonly DeviceManagerServer clickers = new DeviceManagerServer();

        private static int Main(string[] args)
        {
            clickers.Start();
            Application.Init();
            FlowMainWindow win = new FlowMainWindow();
            win.Show();
            RunLoop(() => win.Bridge != null && win.Bridge.PageLoaded, 60);
            Report(0, win);

            for (int i = 0; i < args.Length; i++)
            {
                string[] command = args[i].Split(new[] { ':' }, 2);
                string[] target = command[0].Split(new[] { '/' }, 2);
                FlowWindow window = target.Length == 1 ? win : Window.ListToplevels().OfType<FlowWindow>().First(w => w.View == target[0]);
                if (command[0] == "file" || command[0] == "vpad" || command[0] == "clicker" || command[0] == "link" || command[0] == "wait" || command[0] == "close")
                {
                    Play(command[0], command[1]);
                    Report(i + 1, win);
                    continue;
                }
                JObject message = target.Last().EndsWith("=") ? new JObject { ["set"] = target.Last().TrimEnd('='), ["value"] = command[1] }
                    : new JObject { ["call"] = target.Last(), ["args"] = new JArray(command.Skip(1).ToArray()) };
                messages++;
                window.WebView.RaisePageTitle("spinnaker:" + messages + ":" + message.ToString(Formatting.None));
                RunLoop(() => false, 1);
                Report(i + 1, win);
            }
            Console.Out.Flush();
            Environment.Exit(0);
            return 0;
        }

        private static int Confirmations(Tests.Flow.ClassroomVPad pad)
        {
            lock (pad.Received)
            {
                return pad.Received.Count(m => m.messageType == "ACF");
            }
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

        private static void Report(int step, FlowMainWindow win)
        {
            MainViewModel main = (MainViewModel)win.ViewModel;
            SessionController session = ApplicationContainer.Instance.ResolveConcrete<SessionController>();
            string[] open = Window.ListToplevels().OfType<FlowWindow>().Where(w => w != win && w.Visible).Select(w => w.View).OrderBy(v => v).ToArray();
            Print(step, "window", win.Visible + " " + win.Title);
            Print(step, "view", win.Bridge.View + " " + win.WebView.Uri);
            Print(step, "loaded", win.Bridge.PageLoaded);
            Print(step, "session", session.currentSession.Status);
            Print(step, "tfpage", main.TfPage);
            Print(step, "page", PageModel(win)?.SelectToken("TfPage"));
            Print(step, "open", string.Join(",", open));
            FlowSession current = session.currentSession;
            Print(step, "roster", string.Join(",", current.RosterStudents.Cast<FlowStudent>().Select(s => s.StudentId + ":" + s.FirstName + ":" + s.DeviceId)));
            Print(step, "participants", string.Join(",", current.Participants.ToArray().Cast<FlowParticipant>().Select(p => p.FlowDevice.DeviceId + ":" + p.Student.StudentId)));
            Print(step, "questions", string.Join(",", current.Questions.ToArray().Cast<FlowQuestion>().OrderBy(q => q.QuestionNumber).Select(q => q.QuestionNumber + ":" + q.QuestionSource)));
            FlowQuestion question = session.currentQuestion;
            Print(step, "question", question == null ? "" : question.QuestionNumber + " " + string.Join(",", question.StudentResponses.ToArray().Cast<FlowResponse>().Select(r => ((FlowParticipant)r.TeachingSessionStudent)?.FlowDevice.DeviceId + "=" + r.Response)));
            QuestionStatisticsMainViewModel stats = (QuestionStatisticsMainViewModel)Window.ListToplevels().OfType<FlowWindow>().First(w => w.View == "QuestionStatisticsView.html").ViewModel;
            Print(step, "stats", string.Join(",", (stats.QuestionStatisticsViewModel.AnswerDistributionStats ?? new KeyValuePair<string, double>[0]).Select(s => s.Key + "=" + s.Value)));
            ResponseGridViewModel grid = (ResponseGridViewModel)Window.ListToplevels().OfType<FlowWindow>().First(w => w.View == "ResponseGridView.html").ViewModel;
            Print(step, "grid", string.Join(",", grid.Participants.Select(p => p.StudentId + "=" + p.Status)));
            FlowWindow pad = Window.ListToplevels().OfType<FlowWindow>().First(w => w.View == "ExtendMinimiceView.html");
            Print(step, "pad", PageModel(pad)?.SelectToken("TimeQuestion") + " " + PageModel(pad)?.SelectToken("PercentStudentsBar"));
            FlowWindow viewer = Window.ListToplevels().OfType<FlowWindow>().First(w => w.View == "ContentViewerView.html");
            ContentViewModel content = ((ContentViewerViewModel)viewer.ViewModel).ContentViewModel;
            Print(step, "viewer", content.QuestionContentType + "|" + content.QuestionContent + "|" + content.QuestionExtContentType + "|" + content.QuestionExtContent);
            JToken shown = PageModel(viewer)?.SelectToken("ContentViewModel");
            Print(step, "viewerpage", shown == null ? "" : shown["QuestionContentType"] + "|" + shown["QuestionContent"] + "|" + shown["QuestionExtContentType"] + "|" + shown["QuestionExtContent"]);
            Print(step, "vpads", string.Join(",", vpads.Select(v => v.Key + ":" + string.Join("+", v.Value.Received.ToArray().Select(m => m.messageType)))));
        }

        /// <summary>Plays the user at a file dialog, a vPad, or waits for the clickers.</summary>
        private static void Play(string what, string argument)
        {
            SessionController session = ApplicationContainer.Instance.ResolveConcrete<SessionController>();
            string[] words = argument.Split(new[] { ':' }, 2);
            if (what == "file")
            {
                // The next file chooser the program runs gets the path chosen and Open pressed.
                GLib.Timeout.Add(100, () =>
                {
                    FileChooserDialog dialog = Window.ListToplevels().OfType<FileChooserDialog>().FirstOrDefault(d => d.Visible);
                    if (dialog == null) return true;
                    if (dialog.Filename != argument)
                    {
                        // A save dialog takes a file not there yet as its folder and the name typed.
                        if (dialog.Action == FileChooserAction.Save)
                        {
                            dialog.SetCurrentFolder(System.IO.Path.GetDirectoryName(argument));
                            dialog.CurrentName = System.IO.Path.GetFileName(argument);
                        }
                        else
                        {
                            dialog.SetFilename(argument);
                        }
                        return true;
                    }
                    dialog.Respond(ResponseType.Ok);
                    return false;
                });
            }
            else if (what == "vpad" && words.Length == 1)
            {
                var pad = new Tests.Flow.ClassroomVPad(FlowBaseConfig.Vpad_RelayUrl, session.vPadManager.getRemoteSessionId(), session.vPadManager.getSessionId(), argument);
                vpads[argument] = pad;
                pad.Send("JOIN2", argument);
                RunLoop(() => false, 3);
            }
            else if (what == "vpad")
            {
                // The vPad answers the question it was sent last, by the question id in its definition.
                var pad = vpads[words[0]];
                string questionId = System.Xml.Linq.XDocument.Parse(pad.Last("QDEF").messageContent).Root.Element("InternalId").Value;
                int confirmed = Confirmations(pad);
                pad.Send("CANS:r1:" + questionId, words[1]);
                // Flow and the vPad each poll the relay every two seconds: the confirmation may take two rounds.
                RunLoop(() => Confirmations(pad) > confirmed, 6);
            }
            else if (what == "close")
            {
                // The user closes the window of that view.
                Window.ListToplevels().OfType<FlowWindow>().First(w => w.View == argument).ProcessEvent(Gdk.EventHelper.New(Gdk.EventType.Delete));
                RunLoop(() => false, 1);
            }
            else if (what == "clicker")
            {
                string[] clicker = argument.Split(':');
                if (clicker.Length == 2) clickers.FeedJoin(clicker[0], clicker[1]);
                else clickers.FeedVote(clicker[0], clicker[1], clicker[2]);
                RunLoop(() => false, 4);
            }
            else if (what == "link")
            {
                // The teacher opens the pasted link; the system hands it to the link handler.
                string link = Clipboard.Get(Gdk.Atom.Intern("CLIPBOARD", false)).WaitForText();
                Console.WriteLine("link " + link);
                System.Threading.Tasks.Task.Run(() => VoteLink.Send(link, VoteLink.FlowPort()));
                RunLoop(() => false, 5);
            }
            else
            {
                RunLoop(() => false, double.Parse(argument));
            }
        }

        /// <summary>The view model as the page holds it: the last whole model with the updates sent since.</summary>
        private static JToken PageModel(FlowWindow win)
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
