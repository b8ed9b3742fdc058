using System.Collections.Concurrent;
using System.Linq;
using DeviceManagerStandIn;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Services.ServiceModel;
using garviNo.Desktop.SRS;
using garviNo.Device;
using garviNo.Device.DeviceMessages;
using Lightwave.Core;
using SteamPunkMessaging;
using static garviNo.Device.ControlMap;

namespace DesktopStart
{
    internal static partial class Scenarios
    {
        /// <summary>
        /// SrsReports — a played presenter device connects to the program; a class of pads 3, 4, 5 starts and their clickers
        /// join as their students through the Device Manager stand-in; two multiple-choice questions are asked and ended, B
        /// marked correct on the first (pads answer B B A), C on the second (C A D); the device then shows each report page.
        /// Prints per report what the device receives: item summary (question:number correct, class size; also before the
        /// first answer), performance summary (pad:name:number correct, questions; its pads in the order of the total score
        /// sort chosen before the class, then of the last name sort) and student performance (pad:name:answer:mark).
        /// </summary>
        public static void SrsReports(string argument)
        {
            DeviceManagerServer dm = DeviceManager;
            IMessageRouter router = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
            ConcurrentQueue<IMessage> shown = DeviceShows();
            DeviceMessenger device = PlayPresenterDevice();
            // The teacher sorts the performance summary by total score before the class starts.
            int before = shown.Count;
            device.SendMessage(new ButtonClickDeviceMessage { PageId = PageId.ResultPerformanceSummaryOptions, ButtonId = 10 });
            WaitUntil(() => shown.Skip(before).OfType<PerformanceSummaryReportDeviceMessage>().Any(), "the summary is sorted by score");

            ISrsSessionController controller = ApplicationContainer.Instance.ResolveConcrete<ISrsSessionController>();
            StartClass("Physics", 3, 4, 5);
            // A clicker joins by its serial without the two-letter prefix, read as a sticker (pad) number: 0003 joins pad 3.
            for (int pad = 3; pad <= 5; pad++)
            {
                dm.FeedJoin("AB000" + pad, "0");
            }
            WaitUntil(() => controller.NumberOfJoinedStudents == 3, "three clickers join");
            Program.Print("reports.joined", string.Join(",", controller.JoinedStudents.OrderBy(st => st.PadId).Select(st => st.StudentIdInputForSession + ":" + st.PadId)));

            string[][] votes = { new[] { "B", "B", "A" }, new[] { "C", "A", "D" } };
            string[] correct = { "2", "4" };   // answer sets: bit 2 is B, bit 4 is C
            for (int q = 0; q < 2; q++)
            {
                TeachingSessionQuestion asked = new TeachingSessionQuestion { Question = new Question { QuestionType = QuestionType.MultipleChoice, Description = "Forces " + (q + 1) } };
                Question.CreateMultipleChoiceResponseChoices(asked.Question, 4, false);
                router.HandleMessage(new StartVerbalQuestionMessage(asked, QuestionMode.Verbal));
                WaitUntil(() => dm.IsVotingOpen && dm.CurrentQuestion == q + 1, "voting opens");
                if (q == 0)
                {
                    ItemSummaryReportDeviceMessage unanswered = Show<ItemSummaryReportDeviceMessage>(device, shown, PageId.ResultItemSummary);
                    Program.Print("reports.unanswered", string.Join(",", unanswered.Data.Select(i => i.QuestionNumber + ":" + i.TotalCorrect)) + " class=" + unanswered.ClassSize);
                }
                controller.UpdateSessionQuestionCorrectAnswer(correct[q], "", false);
                int mark = shown.Count;
                for (int pad = 3; pad <= 5; pad++)
                {
                    dm.FeedVote("AB000" + pad, pad.ToString(), votes[q][pad - 3]);
                }
                // The view update that carries the last vote reaches every report: the item summary is the last one sent.
                WaitUntil(() => shown.Skip(mark).SkipWhile(m => !(m is AnswerDistributionReportDeviceMessage) || ((AnswerDistributionReportDeviceMessage)m).Data.Sum(d => d.TotalResponses) != 3)
                    .OfType<ItemSummaryReportDeviceMessage>().Any(), "the reports take the three answers");
                router.HandleMessage(new EndVerbalQuestionMessage());
                WaitUntil(() => !dm.IsVotingOpen, "voting closes");
            }

            ItemSummaryReportDeviceMessage items = Show<ItemSummaryReportDeviceMessage>(device, shown, PageId.ResultItemSummary);
            Program.Print("reports.items", string.Join(",", items.Data.Select(i => i.QuestionNumber + ":" + i.TotalCorrect)) + " class=" + items.ClassSize);
            PerformanceSummaryReportDeviceMessage summary = Show<PerformanceSummaryReportDeviceMessage>(device, shown, PageId.ResultPerformanceSummary);
            Program.Print("reports.summary", string.Join(",", summary.Data.OrderBy(i => i.PadId).Select(i => i.PadId + ":" + i.FullName + ":" + i.TotalCorrect)) + " of=" + summary.NumberOfQuestions);
            Program.Print("reports.byscore", string.Join(",", summary.Data.Select(i => i.PadId)));
            int seen = shown.Count;
            device.SendMessage(new ButtonClickDeviceMessage { PageId = PageId.ResultPerformanceSummaryOptions, ButtonId = 11 });
            WaitUntil(() => shown.Skip(seen).OfType<PerformanceSummaryReportDeviceMessage>().Any(), "the summary is sorted by name");
            Program.Print("reports.byname", string.Join(",", shown.Skip(seen).OfType<PerformanceSummaryReportDeviceMessage>().Last().Data.Select(i => i.PadId)));
            StudentPerformanceReportDeviceMessage students = Show<StudentPerformanceReportDeviceMessage>(device, shown, PageId.ResultStudentPerformance);
            Program.Print("reports.students", string.Join(",", students.Data.OrderBy(i => i.PadId).Select(i => i.PadId + ":" + i.FullName + ":" + i.Answer + ":" + (i.IsCorrect ? "check" : i.IsIncorrect ? "cross" : "ajar"))));

            device.Disconnect();
        }

        /// <summary>The presenter device shows the page; returns the report of type T it then receives.</summary>
        private static T Show<T>(DeviceMessenger device, ConcurrentQueue<IMessage> shown, PageId page) where T : class
        {
            int seen = shown.Count;
            device.SendMessage(new PageActiveDeviceMessage { PageId = page });
            WaitUntil(() => shown.Skip(seen).OfType<T>().Any(), "the " + page + " page is shown");
            return shown.Skip(seen).OfType<T>().Last();
        }

        /// <summary>
        /// Keeps, in order, the status bar and question zone states and the reports a played presenter device receives (in this one
        /// process they reach the program's router; the program itself never receives them).
        /// </summary>
        private static ConcurrentQueue<IMessage> DeviceShows()
        {
            ConcurrentQueue<IMessage> shown = new ConcurrentQueue<IMessage>();
            IMessageRouter router = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
            router.AddHandler<StatusBarViewStateDeviceMessage>(shown.Enqueue);
            router.AddHandler<QuestionZoneViewStateDeviceMessage>(shown.Enqueue);
            router.AddHandler<AnswerDistributionReportDeviceMessage>(shown.Enqueue);
            router.AddHandler<StudentPerformanceReportDeviceMessage>(shown.Enqueue);
            router.AddHandler<PerformanceSummaryReportDeviceMessage>(shown.Enqueue);
            router.AddHandler<ItemSummaryReportDeviceMessage>(shown.Enqueue);
            return shown;
        }
    }
}
