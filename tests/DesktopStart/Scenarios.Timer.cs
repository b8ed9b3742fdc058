using System;
using System.Collections.Concurrent;
using System.Linq;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Services.ServiceModel;
using garviNo.Desktop.SRS;
using garviNo.Device;
using garviNo.Device.DeviceMessages;
using SteamPunkMessaging;
using static garviNo.Device.ControlMap;

namespace DesktopStart
{
    internal static partial class Scenarios
    {
        /// <summary>
        /// QuestionTimer — a class starts; a played presenter device connected to the program drives its question zone and status
        /// bar presenters: it switches the question timer on and takes it down five steps of 15 s, starts a verbal
        /// question, lets it count down to its next sync, pauses the question, resumes it and takes the rest off so the
        /// time runs out. Prints the timer the session holds and the timer updates the main window's page receives
        /// (running or stopped, minutes:seconds left), and what the device is sent while the question runs and once paused
        /// (its question zone's states, its status bar's timers).
        /// </summary>
        public static void QuestionTimer(string argument)
        {
            ISrsSessionController controller = ApplicationContainer.Instance.ResolveConcrete<ISrsSessionController>();
            RiaHost.RiaMessageReceiver pages = (RiaHost.RiaMessageReceiver)ApplicationContainer.Instance.ResolveConcrete<IMessageReceiver>();
            StartClass("History", 5);

            ConcurrentQueue<IMessage> sent = DeviceShows();
            DeviceMessenger device = PlayPresenterDevice();
            device.SendMessage(new PageActiveDeviceMessage { PageId = PageId.QuestionZone });
            Action<QuestionButtonId> click = button => device.SendMessage(new ButtonClickDeviceMessage { PageId = PageId.QuestionZone, ButtonId = (ushort)button });
            Func<string> shown = () => string.Join(",", pages.Received("Main").OfType<TimerUpdateMessage>()
                .Select(m => (m.IsTimerRunning ? "run " : "stop ") + m.MinutesRemaining + ":" + m.SecondsRemaining.ToString("00")));
            // What the device is sent from a mark on: its question zone's states, then the timers its status bar shows.
            Func<int, string> sentSince = mark => string.Join(",", sent.Skip(mark).OfType<QuestionZoneViewStateDeviceMessage>().Select(m => (Lightwave.Core.QuestionState)m.QuestionState).Distinct())
                + " " + string.Join(",", sent.Skip(mark).OfType<StatusBarViewStateDeviceMessage>().Select(m => (m.ShowTimer && m.IsCountingDown ? "run " : "stop ") + (m.Timer >> 8) + ":" + (m.Timer & 0xff).ToString("00")));

            click(QuestionButtonId.TimerStartStop);
            for (int i = 0; i < 5; i++)
            {
                click(QuestionButtonId.TimerSub);
            }
            WaitUntil(() => controller.TimerEnabled && controller.TimerSetting == 15, "the device sets the timer on, to 15 s");
            Program.Print("timer.on", controller.TimerEnabled + " " + controller.TimerSetting);

            int before = pages.Received("Main").OfType<TimerUpdateMessage>().Count(), mark = sent.Count;
            click(QuestionButtonId.StartStop);
            WaitUntil(() => shown().EndsWith("run 0:10"), "the question's timer counts down to its sync at 0:10");
            Program.Print("timer.counting", controller.QuestionCount + " " + string.Join(",", shown().Split(',').Skip(before)));
            Program.Print("timer.device", sentSince(mark));
            mark = sent.Count;
            click(QuestionButtonId.StartStop);
            WaitUntil(() => controller.State == SrsSessionState.EndQuestion, "the device pauses the question");
            Program.RunLoop(0.5);
            int left = controller.CountDownTimer;
            Program.RunLoop(1.5);
            Program.Print("timer.paused", controller.State + " " + shown().Split(',').Last() + " still=" + (controller.CountDownTimer == left));
            Program.Print("timer.device", sentSince(mark));

            before = pages.Received("Main").OfType<TimerUpdateMessage>().Count();
            click(QuestionButtonId.StartStop);
            WaitUntil(() => controller.IsQuestionStarted, "the device resumes the question");
            click(QuestionButtonId.TimerSub);
            WaitUntil(() => controller.State == SrsSessionState.EndQuestion, "the time runs out");
            Program.RunLoop(0.5);
            Program.Print("timer.resumed", string.Join(",", shown().Split(',').Skip(before)));
            Program.Print("timer.ended", controller.State + " " + controller.TimerEnabled + " " + controller.CountDownTimer);
            device.Disconnect();
        }
    }
}
