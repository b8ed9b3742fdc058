using System;
using System.Collections.Generic;
using System.Linq;
using DeviceManagerStandIn;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Services.ServiceModel;
using garviNo.Desktop.DeviceManagement;
using garviNo.Desktop.SRS;
using garviNo.Device;
using garviNo.Device.DeviceMessages;
using Lightwave.Core;
using Lightwave.Core.Presenters;
using Lightwave.Core.Views;
using Srs.Core;
using SteamPunkMessaging;
using static garviNo.Device.ControlMap;

namespace DesktopStart
{
    internal static partial class Scenarios
    {
        /// <summary>
        /// SrsReports — a played presenter device connects to the program, the results zone shows in a view; a class of pads 3, 4, 5
        /// starts and their clickers join as their students through the Device Manager stand-in; two multiple-choice questions are asked
        /// and ended, B marked correct on the first (pads answer B B A), C on the second (C A D); the device then shows
        /// each report page. Prints per report what the results zone shows: item summary (question:number correct,
        /// class size), performance summary (pad:number correct, questions), response grid (pad:block) and student
        /// performance (pad:answer:mark).
        /// </summary>
        public static void SrsReports(string argument)
        {
            DeviceManagerServer dm = DeviceManager;
            IMessageRouter router = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
            DeviceMessenger device = PlayPresenterDevice();
            // The results zone's view, where the device's report pages are shown: its page sizes come from the view.
            ResultsView view = new ResultsView();
            ApplicationContainer.Instance.ResolveConcrete<IPresenterManager>().CreateResultsZonePresenter(view, ApplicationContainer.Instance.ResolveConcrete<PresenterDeviceManager>().Teacher);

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
                controller.UpdateSessionQuestionCorrectAnswer(correct[q], "", false);
                int mark = view.Count;
                for (int pad = 3; pad <= 5; pad++)
                {
                    dm.FeedVote("AB000" + pad, pad.ToString(), votes[q][pad - 3]);
                }
                // The view update that carries the last vote reaches every report: the item summary is the last one it sets.
                WaitUntil(() => view.AllUpdatedAfter(mark, s => s is AnswerDistributionState && ((AnswerDistributionState)s).Data != null && ((AnswerDistributionState)s).Data.Sum(d => d.TotalResponses) == 3), "the reports take the three answers");
                router.HandleMessage(new EndVerbalQuestionMessage());
                WaitUntil(() => !dm.IsVotingOpen, "voting closes");
            }

            ItemSummaryState items = Show<ItemSummaryState>(device, view, PageId.ResultItemSummary);
            Program.Print("reports.items", string.Join(",", Enumerable.Range(0, 10).Select(i => items.QuestionSummaryItems[i]).Where(i => i != null)
                .Select(i => i.Number + ":" + i.TotalCorrect)) + " class=" + items.ClassSize);
            PerformanceSummaryState summary = Show<PerformanceSummaryState>(device, view, PageId.ResultPerformanceSummary);
            Program.Print("reports.summary", string.Join(",", Enumerable.Range(0, 10).Select(i => summary.PerformanceSummaryItems[i]).Where(i => i != null)
                .OrderBy(i => i.SessionStudent.PadId).Select(i => i.SessionStudent.PadId + ":" + i.TotalCorrect)) + " of=" + summary.NumberOfQuestions);
            ResponseGridState grid = Show<ResponseGridState>(device, view, PageId.ResultGrid);
            Program.Print("reports.grid", string.Join(",", Enumerable.Range(0, 40).Where(i => grid.ResponseBlocks[i] != ResponseBlockState.Unknown)
                .Select(i => (grid.StartingBlock + i) + ":" + grid.ResponseBlocks[i])));
            StudentPerformanceState students = Show<StudentPerformanceState>(device, view, PageId.ResultStudentPerformance);
            Program.Print("reports.students", string.Join(",", Enumerable.Range(0, 10).Select(i => students.StudentPerformanceItems[i]).Where(i => i != null)
                .OrderBy(i => i.SessionStudent.PadId).Select(i => i.SessionStudent.PadId + ":" + i.Answer + ":" + (i.Status == AnswerStatus.CheckMark ? "check" : i.Status == AnswerStatus.IncorrectMark ? "cross" : "ajar"))));

            device.Disconnect();
        }

        /// <summary>The presenter device shows the page; returns the report state the results zone then shows.</summary>
        private static T Show<T>(DeviceMessenger device, ResultsView view, PageId page) where T : ResultsZoneState
        {
            int seen = view.Count;
            device.SendMessage(new PageActiveDeviceMessage { PageId = page });
            WaitUntil(() => view.Since(seen).OfType<T>().Any(), "the " + page + " page is shown");
            return view.Since(seen).OfType<T>().Last();
        }

        /// <summary>Stands where the results zone window would: keeps every report state the presenter shows, in order.</summary>
        private class ResultsView : IResultsZoneView
        {
            private readonly List<ResultsZoneState> shown = new List<ResultsZoneState>();

            public int Count
            {
                get { lock (shown) { return shown.Count; } }
            }

            public List<ResultsZoneState> Since(int index)
            {
                lock (shown) { return shown.Skip(index).ToList(); }
            }

            /// <summary>True once a state matching first was shown at or after from, and an item summary state after it.</summary>
            public bool AllUpdatedAfter(int from, Func<ResultsZoneState, bool> first)
            {
                lock (shown)
                {
                    int at = shown.FindIndex(from, s => first(s));
                    return at >= 0 && shown.FindLastIndex(s => s is ItemSummaryState) > at;
                }
            }

            public void SetResultsZoneState(ResultsZoneState state)
            {
                if (state != null)
                {
                    lock (shown) { shown.Add(state); }
                }
            }

            public int StudentPerformanceReportMaxItemsPerPage { get { return 10; } }
            public int PerformanceSummaryReportMaxItemsPerPage { get { return 10; } }
            public int ItemSummaryReportMaxItemsPerPage { get { return 10; } }
        }
    }
}
