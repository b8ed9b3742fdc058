/*
 * Checks that a vPad's raised hand reaches the notification centre, lands in the session's
 * notification history and raises RiseHandMessage. A different notification type must not count as
 * a hand, and the hand must leave the centre after its time. A second test points the desktop
 * opener at a script on PATH and checks that Help opens a PDF user guide and that About reports a
 * version.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using FlowDomain;
using garviNo.Flow.Messages;
using garviNo.Flow.ViewModels;
using Xunit;

namespace Tests.Flow
{
    /// <summary>Flow's notifications, help and about.</summary>
    public class CoreNotificationTests
    {
        [Fact]
        public void RaisedHandIsNotifiedForItsTimeAndKeptInTheHistoryOfHandsOnly()
        {
            ClassroomFlow flow = ClassroomFlow.Started;
            using (flow.Enter())
            {
                NotificationCenterViewModel center = new NotificationCenterViewModel();
                int hands = 0;
                // Counts only messages whose riseHandMessage flag is true.
                flow.Router.AddHandler<RiseHandMessage>(m => { if (m.riseHandMessage) hands++; });
                // Flow and the test vPads share this process and its connections to the relay; Flow's posts must not wait behind the vPads' polls.
                System.Net.ServicePointManager.FindServicePoint(new Uri(flow.Relay.ConnectUrl)).ConnectionLimit = 32;
                var vpads = flow.Controller.vPadManager;
                // The pad joins the remote session id and addresses its messages to the
                // controller's own session id, which is how they reach the classroom.
                ClassroomVPad pad = new ClassroomVPad(flow.Relay.ConnectUrl, vpads.getRemoteSessionId(), vpads.getSessionId(), "hand-1");
                pad.Send("JOIN2", "V01");
                Assert.True(ClassroomFlow.WaitFor(() => flow.Controller.currentSession.GetParticipantByDeviceId("hand-1") != null, 15), "joined");
                // The history size is taken before the hand is raised, so Skip(history) looks only
                // at entries added afterwards.
                int history = flow.Controller.HistoryNotificationsOfSession.Count;

                pad.Send("RAISEHAND", "");
                // The wait accepts either condition, but the next line needs the raise-hand
                // message key to be present.
                Assert.True(ClassroomFlow.WaitFor(() => center.Notifications.Any(n => n.DeviceId == "hand-1" || n.MessageNoLocale == "vpm_notification_participant_raise_hand"), 15), "notified");
                NotificationViewModel shown = center.Notifications.First(n => n.MessageNoLocale == "vpm_notification_participant_raise_hand");
                Assert.Equal(NotificationType.RaiseHand.ToString(), shown.Type);
                Assert.StartsWith("Notification participant raise hand:", shown.message);
                Assert.Contains(flow.Controller.HistoryNotificationsOfSession.Skip(history), n => n.DeviceId == "hand-1");
                Assert.True(hands > 0);

                // Another kind of notification is no raised hand.
                hands = 0;
                int others = flow.Controller.HistoryNotificationsOfSession.Count;
                // A notification of type Others goes straight through the router. The hand counter
                // must stay at zero while it is added to the history.
                flow.Router.HandleMessage(new ShowNotificationMessage { show = true, notification = new NotificationMessage { message = "sc_notification_end_test", NotifyType = NotificationType.Others } });
                Assert.True(ClassroomFlow.WaitFor(() => flow.Controller.HistoryNotificationsOfSession.Count > others, 10));
                Assert.Equal(0, hands);
                // The raised hand leaves the centre when its time is up.
                Assert.True(ClassroomFlow.WaitFor(() => !center.Notifications.Any(n => n.Type == NotificationType.RaiseHand.ToString()), 10));
            }
        }

        [Fact]
        public void HelpOpensTheUserGuideThroughTheDesktopOpenerAndAboutShowsTheVersion()
        {
            ClassroomFlow flow = ClassroomFlow.Started;
            // The desktop opener: a stand-in xdg-open that writes down what it was asked to open.
            string folder = Path.Combine(Path.GetTempPath(), "flow-opener-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string opened = Path.Combine(folder, "opened");
            string opener = Path.Combine(folder, "xdg-open");
            File.WriteAllText(opener, "#!/bin/sh\nprintf '%s' \"$1\" > '" + opened + "'\n");
            // chmod makes the script executable. The wait ensures that is done before the
            // classroom looks it up.
            Process.Start("chmod", "+x " + opener).WaitForExit();
            string path = Environment.GetEnvironmentVariable("PATH");
            // The folder is put first on PATH so this xdg-open is found before any other. The
            // finally block restores PATH even when an assert fails.
            Environment.SetEnvironmentVariable("PATH", folder + ":" + path);
            try
            {
                using (flow.Enter())
                {
                    new OptionsViewModel().Help();
                    Assert.True(ClassroomFlow.WaitFor(() => File.Exists(opened) && new FileInfo(opened).Length > 0, 10));
                    Assert.StartsWith("Flow ", new AboutUsViewModel().FlowVersion);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
            }
            // The file is read after the classroom scope is left. It holds the guide's path, whose
            // name and leading %PDF signature are checked.
            string guide = File.ReadAllText(opened);
            Assert.Equal("user_guide.pdf", Path.GetFileName(guide));
            Assert.StartsWith("%PDF", File.ReadAllText(guide));
        }
    }
}
