/*
 * Shows session results on the desktop. Five report objects, keyed by page id, receive vote and
 * join updates from the message router, and the ResultsZoneState they produce is pushed to the
 * view. Device button clicks choose sort options, filters, scrolling and clearing, and page
 * activations also write usage-log entries. Answer-distribution data and titles are sent as
 * messages to the main destination. Handlers registered in the constructor stay until Dispose,
 * while the button, page and reset handlers exist only between Activate and Deactivate. The
 * ViewUpdateMessage handler is removed when a self-paced test becomes ready to configure and is
 * added again when the test ends.
 */
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Utility;
using garviNo.Desktop.Messages;
using garviNo.Desktop.SRS;
using garviNo.Device;
using static garviNo.Device.ControlMap;
using garviNo.Device.DeviceMessages;
using garviNo.Messaging;
using garviNo.Starfish.UsageReporting;
using Lightwave.Core;
using Lightwave.Core.Presenters;
using Lightwave.Core.Views;
using System;
using System.Collections.Generic;
using SteamPunkMessaging;
using Srs.Core;

namespace garviNo.Desktop
{
    /// <summary>
    /// Adds the desktop's report set, device-button handling and message forwarding on top of
    /// ResultsZonePresenterBase.
    /// </summary>
    public class DesktopResultsZonePresenter : ResultsZonePresenterBase
    {
        /// <summary>
        /// This report is not subscribed to OnChanged. Its state reaches the view through view
        /// updates and question start handling instead.
        /// </summary>
        private AnswerDistributionReport answerDistributionReport;
        private ResponseGridReport responseGridReport;
        private StudentPerformanceReport studentPerformanceReport;
        private PerformanceSummaryReport performanceSummaryReport;
        private ItemSummaryReport itemSummaryReport;
        /// <summary>
        /// Resolved once in the constructor. Its test, question and state flags decide whether page
        /// activations and button clicks act, and it supplies titles and correct answers.
        /// </summary>
        private ISrsSessionController sessionController;

        /// <summary>
        /// Maps each result page to its report. Page activation, scrolling, clearing, resetting and
        /// view updates all go through it, so a page missing here gets none of those.
        /// </summary>
        private IDictionary<PageId, SrsReport> reportMap;

        /// <summary>
        /// These statics are resolved from the container when the type is first used, so the
        /// container must already hold these services by then.
        /// </summary>
        private static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(DesktopResultsZonePresenter));
        private static IUsageLog usageLog = ApplicationContainer.Instance.ResolveConcrete<IUsageLog>();
        private static IUsageRepository usageRepository = ApplicationContainer.Instance.ResolveConcrete<IUsageRepository>();

        public DesktopResultsZonePresenter(IResultsZoneView view, IDeviceTransceiver deviceMessenger)
            : base(view, deviceMessenger)
        {
            // These five registrations last for the presenter's lifetime and are undone in
            // Dispose. The ViewUpdateMessage registration can also be toggled by the self-paced
            // test handlers.
            IMessageRouter router = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
            router.AddHandler<DisplayOnScreenResponseDistributionMessage>(HandleDisplayOnScreenResponseDistributionMessage);
            router.AddHandler<SrsHubConnectionMessage>(HandleSrsHubConnectionMessage);
            router.AddHandler<SelfPacedTestStateChangeMessage>(HandleSelfPacedTestStateChangeMessage);
            router.AddHandler<EndSelfPacedTestCompleteMessage>(HandleEndSelfPacedTestCompleteMessage);
            router.AddHandler<ViewUpdateMessage>(HandleViewUpdateMessage);
            sessionController =
                ApplicationContainer.Instance.ResolveConcrete<ISrsSessionController>();
            // Builds the reports and the page map only after the handlers are registered.
            InitializeReports();
        }
        private void InitializeReports()
        {
            answerDistributionReport = new AnswerDistributionReport();
            responseGridReport = new ResponseGridReport();
            // Four reports raise OnChanged, for example after a sort option or filter change, and
            // HandleOnChanged redraws the view from that report.
            responseGridReport.OnChanged += HandleOnChanged;
            studentPerformanceReport = new StudentPerformanceReport();
            studentPerformanceReport.OnChanged += HandleOnChanged;
            performanceSummaryReport = new PerformanceSummaryReport();
            performanceSummaryReport.OnChanged += HandleOnChanged;
            itemSummaryReport = new ItemSummaryReport();
            itemSummaryReport.OnChanged += HandleOnChanged;
            // Dictionary.Add throws on a duplicate key, so each page id may be mapped only once.
            reportMap = new Dictionary<PageId, SrsReport>();
            reportMap.Add(PageId.ResultAnswerDistribution, answerDistributionReport);
            reportMap.Add(PageId.ResultGrid, responseGridReport);
            reportMap.Add(PageId.ResultStudentPerformance, studentPerformanceReport);
            reportMap.Add(PageId.ResultPerformanceSummary, performanceSummaryReport);
            reportMap.Add(PageId.ResultItemSummary, itemSummaryReport);
        }

        public override void Reconnect(IResultsZoneView view, IDeviceTransceiver deviceMessenger)
        {
            // The page size for the response grid is fixed at 40 rows per page; the other three
            // page sizes come from the view that is being connected. The null checks guard against
            // reports that have not yet been created.
            base.Reconnect(view, deviceMessenger);
            if (responseGridReport != null)
            {
                responseGridReport.MaxItemsPerPage = 40;
            }

            if (studentPerformanceReport != null)
            {
                studentPerformanceReport.MaxItemsPerPage = view.StudentPerformanceReportMaxItemsPerPage;
            }
            
            if (performanceSummaryReport != null)
            {
                performanceSummaryReport.MaxItemsPerPage = view.PerformanceSummaryReportMaxItemsPerPage;
            }

            if (itemSummaryReport != null)
            {
                itemSummaryReport.MaxItemsPerPage = view.ItemSummaryReportMaxItemsPerPage;
            }
        }

        public override void Activate()
        {
            base.Activate();
            // These three handlers target the active device. Deactivate removes the same three, so
            // the two calls must stay paired.
            IMessageRouter router = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
            router.AddHandler<ButtonClickDeviceMessage>(HandleButtonClickDeviceMessage);
            router.AddHandler<PageActiveDeviceMessage>(HandlePageBecomeActive);
            router.AddHandler<ResetVotesMessage>(HandleResetVotesMessage);
        }

        public override void Deactivate()
        {
            base.Deactivate();
            IMessageRouter router = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
            router.RemoveHandler<ButtonClickDeviceMessage>(HandleButtonClickDeviceMessage);
            router.RemoveHandler<PageActiveDeviceMessage>(HandlePageBecomeActive);
            router.RemoveHandler<ResetVotesMessage>(HandleResetVotesMessage);
        }

        /// <summary>
        /// The base method records the flags. Chart data is sent only when the distribution report
        /// has a state whose mode is not None. The display message then carries the flags read back
        /// from the base properties rather than the raw arguments.
        /// </summary>
        public override void DisplayOnScreenResponseDistributionChart(bool isVisible, bool showCorrectAnswer)
        {
            base.DisplayOnScreenResponseDistributionChart(isVisible, showCorrectAnswer);

            if (answerDistributionReport.AnswerDistributionState != null &&
                answerDistributionReport.AnswerDistributionState.Mode != AnswerDistributionViewMode.None)
            {
                SendAnswerDistributionToProjectedScreen();
            }
            
            log.Debug("Handling request to display on screen response distribution chart, show [" + base.IsOnScreenResponseDistributionShowing + "] correct answer [" + base.IsOnScreenResponseDistributionShowingCorrectAnswer + "]");
            IMessageReceiver receiver = ApplicationContainer.Instance.ResolveConcrete<IMessageReceiver>();
            IMessageDestination masterDestination = MessageTransceiver.MainDestination;
            DisplayOnScreenResponseDistributionMessage displayMsg = new DisplayOnScreenResponseDistributionMessage();
            displayMsg.IsVisible = base.IsOnScreenResponseDistributionShowing;
            displayMsg.ShowCorrectAnswer = base.IsOnScreenResponseDistributionShowingCorrectAnswer;   
            receiver.SendMessage(masterDestination, displayMsg);            
        }

        /// <summary>
        /// Handle request from device to display on screen response distribution chart
        /// </summary>
        /// <param name="displayMsg"></param>
        private void HandleDisplayOnScreenResponseDistributionMessage(DisplayOnScreenResponseDistributionMessage displayMsg)
        {
            // A device request takes the same path as a local call, so the chart data and the
            // display message are forwarded to the main destination in both cases.
            DisplayOnScreenResponseDistributionChart(displayMsg.IsVisible, displayMsg.ShowCorrectAnswer);
        }

        private void HandleSelfPacedTestStateChangeMessage(SelfPacedTestStateChangeMessage testStateChangeMessage) {
            // Only the ReadyToConfigure state acts, and other states are ignored. Removing the
            // view-update handler stops the reports from changing while the test is being
            // configured.
            if (testStateChangeMessage.State == SelfPacedTestStateChangeMessage.SessionState.ReadyToConfigure) {
                log.Debug("Handle SelfPacedTestReadyToConfigureMessage");
                IMessageRouter router = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
                router.RemoveHandler<ViewUpdateMessage>(HandleViewUpdateMessage);
            }
        }
        private void HandleEndSelfPacedTestCompleteMessage(EndSelfPacedTestCompleteMessage selfPacedTestCompleteMessage) {
            log.Debug("Handle EndSelfPacedTestCompleteMessage");
            IMessageRouter router = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
            // Re-subscribes to view updates, then redraws the last zone page. The stored int is
            // cast to PageId, and a page with no report leaves the view unchanged.
            router.AddHandler<ViewUpdateMessage>(HandleViewUpdateMessage);
            ResultsZoneState resultsZoneState = null;
            int pageId = ApplicationContainer.Instance.ResolveConcrete<IPresenterManager>().LastZonePage;
            if (reportMap.ContainsKey((PageId)pageId)) {
                resultsZoneState = reportMap[(PageId)pageId].GenerateResultsZoneState();
            }
            if (View != null && resultsZoneState != null) {
                View.SetResultsZoneState(resultsZoneState);
            }
        }

        private void HandlePageBecomeActive(PageActiveDeviceMessage pageActiveMsg)
        {
            // Acts only for this presenter's own device and only while no test is started. A page
            // becoming active regenerates its report state and logs the visit.
            if (DeviceMessenger != null && pageActiveMsg.DeviceId == DeviceMessenger.DeviceId && !sessionController.IsTestStarted)
            {
                ResultsZoneState state = null;
                if (reportMap.ContainsKey(pageActiveMsg.PageId))
                {
                    state = reportMap[pageActiveMsg.PageId].GenerateResultsZoneState();
                }

                if (View != null && state != null)
                {
                    View.SetResultsZoneState(state);
                }

                // Each logged value starts with the page id. The report pages add their sort or
                // filter settings.
                if (pageActiveMsg.PageId == PageId.ResultStudentPerformance)
                {
                    usageLog.Add(usageRepository.Create("SESSIONID",
                        sessionController.CurrentTeachingSession.Id.ToString(),
                        "RESULT_STUDENTPERFORMANCEREPORTSORTOPTIONS",
                        String.Format(@"{0} {1}", pageActiveMsg.PageId.ToString(), studentPerformanceReport.SortOption.ToString())));
                }
                else if(pageActiveMsg.PageId == PageId.ResultPerformanceSummary)
                {
                    usageLog.Add(usageRepository.Create("SESSIONID",
                        sessionController.CurrentTeachingSession.Id.ToString(),
                        "RESULT_PERFORMANCESUMMARYREPORTSORTOPTIONS",
                        String.Format(@"{0} {1}", pageActiveMsg.PageId.ToString(), performanceSummaryReport.SortOption.ToString())));
                }
                else if(pageActiveMsg.PageId == PageId.ResultItemSummary)
                {
                    // Example: with the Voted and Tagged filters on and ExamViewClient off, the
                    // value is "ResultItemSummary Verbal:True Tagged:True ExamView:False". The
                    // "Verbal" label reports the Voted filter.
                    usageLog.Add(usageRepository.Create("SESSIONID",
                        sessionController.CurrentTeachingSession.Id.ToString(),
                        "RESULT_ITEMSUMMARYREPORTFILTEROPTIONS",
                        String.Format(@"{0} Verbal:{1} Tagged:{2} ExamView:{3}", pageActiveMsg.PageId.ToString(), itemSummaryReport.ContainsFilter(QuestionMode.Voted), 
                            itemSummaryReport.ContainsFilter(QuestionMode.Tagged), itemSummaryReport.ContainsFilter(QuestionMode.ExamViewClient))));                    
                }
                else
                {
                    // Every other page logs just its page id.
                    usageLog.Add(usageRepository.Create("SESSIONID",
                        sessionController.CurrentTeachingSession.Id.ToString(),
                        "RESULT_ACTIVEPAGE", 
                        pageActiveMsg.PageId.ToString()));
                }
            }
        }

        private void HandleButtonClickDeviceMessage(ButtonClickDeviceMessage message)
        {
            // Button ids mean different things on different pages, so each branch first matches
            // the page and then the id.
            if (DeviceMessenger != null && message.DeviceId == DeviceMessenger.DeviceId)
            {
                // Button 12 on the overview hides the chart while keeping the correct-answer flag,
                // then clears every report in the map.
                if (message.PageId == PageId.ResultOverview && message.ButtonId == 12)
                {
                    DisplayOnScreenResponseDistributionChart(false, IsOnScreenResponseDistributionShowingCorrectAnswer);
                    foreach(SrsReport report in reportMap.Values)
                    {
                        report.Clear();
                    }
                }
                else if (message.PageId == PageId.ResultAnswerDistributionOptions)
                {
                    if (message.ButtonId == 23)
                    {
                        HandleQuestionStartStopResumeButtonClick();
                    }
                    else if (message.ButtonId == 24)
                    {
                        // Button 24: in Voted mode the title becomes the no-question string and
                        // updateTitle stays false, so no correct answer is sent. In other modes
                        // the question description is used and the correct answer can be sent.
                        bool updateTitle = false;
                        if (sessionController.Mode == QuestionMode.Voted)
                        {
                            answerDistributionReport.Title = DomainStrings.DesktopNoQuestion;
                        }
                        else
                        {
                            answerDistributionReport.Title = sessionController.CurrentTeachingSessionQuestion.Question.Description;
                            updateTitle = true;
                        }
                        SendDistributionReportTitle(answerDistributionReport.Title, updateTitle);
                    }
                }
                else if (message.PageId == PageId.ResultStudentPerformanceOptions)
                {
                    // Button 11 sorts by last name and 10 by total score. Any other id falls back
                    // to serial number.
                    SortOptions sortOption;
                    if (message.ButtonId == 11)
                    {
                        sortOption = SortOptions.LastName;
                    }
                    else if (message.ButtonId == 10)
                    {
                        sortOption = SortOptions.TotalScore;
                    }
                    else
                    {
                        sortOption = SortOptions.SerialNumber;
                    }
                    studentPerformanceReport.SortOption = sortOption;
                }
                else if (message.PageId == PageId.ResultPerformanceSummaryOptions)
                {
                    // Same button mapping as the student report, but with the Crf sort variants.
                    SortOptions sortOption;
                    if (message.ButtonId == 11)
                    {
                        sortOption = SortOptions.CrfLastName;
                    }
                    else if (message.ButtonId == 10)
                    {
                        sortOption = SortOptions.CrfTotalScore;
                    }
                    else
                    {
                        sortOption = SortOptions.SerialNumber;
                    }
                    performanceSummaryReport.SortOption = sortOption;
                }
                else if (message.PageId == PageId.ResultItemSummaryOptions)
                {
                    // Buttons 12, 11 and 10 toggle the Voted, Tagged and ExamViewClient filters.
                    // For example, pressing 11 twice first adds and then removes Tagged. Other ids
                    // leave the filters untouched.
                    bool allowFilter = true;
                    // The initial value only satisfies definite assignment. It is read only when
                    // allowFilter is true.
                    QuestionMode filter = QuestionMode.Voted;
                    if (message.ButtonId == 12)
                    {
                        filter = QuestionMode.Voted;
                    }
                    else if (message.ButtonId == 11)
                    {
                        filter = QuestionMode.Tagged;
                    }
                    else if (message.ButtonId == 10)
                    {
                        filter = QuestionMode.ExamViewClient;
                    }
                    else
                    {
                        allowFilter = false;
                    }
                    if (allowFilter)
                    {
                        if (itemSummaryReport.ContainsFilter(filter))
                        {
                            itemSummaryReport.RemoveFilter(filter);
                        }
                        else
                        {
                            itemSummaryReport.AddFilter(filter);
                        }
                    }
                }
                else if (reportMap.ContainsKey(message.PageId))
                {
                    SrsReport report = reportMap[message.PageId];
                    ResultsZoneState state = null;
                    if (message.ButtonId == 19)
                    {
                        state = report.ScrollDown();                        
                    }
                    else if (message.ButtonId == 18)
                    {
                        state = report.ScrollUp();
                    }
                    if (View != null)
                    {
                        View.SetResultsZoneState(state);
                    }
                }
            }
        }

        private void HandleQuestionStartStopResumeButtonClick()
        {
            // Acts only in the StartQuestion state. If no title can be built, the titles are left
            // as they are, but the distribution state is still pushed to the view.
            if (sessionController.State == SrsSessionState.StartQuestion)
            {
                string reportTitle = GetReportTitle();

                if (reportTitle != null)
                {
                    log.Debug("Report title: " + reportTitle);
                    foreach (SrsReport report in reportMap.Values)
                    {
                        report.Title = reportTitle;
                        // Every report gets the title, but only the answer-distribution title is
                        // sent to the main destination, with its correct answer.
                        if (report == answerDistributionReport)
                        {
                            SendDistributionReportTitle(reportTitle, true);
                        }
                    }
                }

                if (View != null && answerDistributionReport != null)
                {
                    View.SetResultsZoneState(answerDistributionReport.GenerateResultsZoneState());
                }
            }
        }

        /// <summary>
        /// Sends a title-only report with an empty data list. The correct answer is filled in only
        /// when updateCorrect is set and the question has one.
        /// </summary>
        private void SendDistributionReportTitle(string title, bool updateCorrect)
        {
            AnswerDistributionReportMessage reportTitleMessage = new AnswerDistributionReportMessage();
            reportTitleMessage.Title = title;
            reportTitleMessage.ReportData = new List<Srs.Core.AnswerDistribution>();

            if (sessionController.CurrentTeachingSessionQuestion.Question.HasCorrectAnswer)
            {
                if (updateCorrect)
                {
                    reportTitleMessage.CorrectAnswer = sessionController.CurrentTeachingSessionQuestion.Question.AnswerString;
                }
            }

            IMessageDestination destination = MessageTransceiver.MainDestination;
            ApplicationContainer.Instance.ResolveConcrete<IMessageReceiver>().SendMessage(destination, reportTitleMessage);
        }

        /// <summary>
        /// With a question started, returns the description, or the question string plus
        /// QuestionCount when the description is empty; for example, a third question with no
        /// description gives DesktopQuestion + " 3". In StartClass it returns the no-question
        /// string, and otherwise it returns null.
        /// </summary>
        private string GetReportTitle()
        {
            string title = null;

            if (sessionController.IsQuestionStarted)
            {
                if (String.IsNullOrEmpty(sessionController.CurrentTeachingSessionQuestion.Question.Description))
                {
                    title = DomainStrings.DesktopQuestion + " " + sessionController.QuestionCount;
                }
                else
                {
                    title = sessionController.CurrentTeachingSessionQuestion.Question.Description;
                }
            }
            else if (sessionController.State == SrsSessionState.StartClass)
            {
                title = DomainStrings.DesktopNoQuestion;
            }
            return title;
        }

        private void HandleViewUpdateMessage(ViewUpdateMessage msg)
        {
            if (msg != null)
            {
                // Every report processes the message and its state is pushed. The distribution is
                // then sent to the main destination whatever the chart's mode.
                foreach (SrsReport report in reportMap.Values)
                {
                    // The reports take the joins and votes also while no device is connected to show them.
                    ResultsZoneState state = report.UpdateResult(msg);
                    if (View != null)
                    {
                        View.SetResultsZoneState(state);
                    }
                }
                SendAnswerDistributionToProjectedScreen();
            }
        }

        private void SendAnswerDistributionToProjectedScreen()
        {
            // Data is built from the current question and the correct-answer flag. Nothing is sent
            // when the result is null or empty.
            ICollection<IAnswerDistribution> reportData = AnswerDistributionReport.CreateAnswerDistributionReport(sessionController.CurrentTeachingSessionQuestion, 6, IsOnScreenResponseDistributionShowingCorrectAnswer);
            if (reportData != null && reportData.Count > 0)
            {
                log.Debug("Sending answer distribution report to RIA.");
                AnswerDistributionReportMessage answerDistribution = new AnswerDistributionReportMessage();
                // Uses the report's current title, which is set by question start or button 24.
                answerDistribution.Title = answerDistributionReport.Title;
                answerDistribution.ReportData = new List<Srs.Core.AnswerDistribution>();
                foreach (IAnswerDistribution distribution in reportData)
                {
                    Srs.Core.AnswerDistribution anAnswerDistribution = new Srs.Core.AnswerDistribution();
                    anAnswerDistribution.Answer = distribution.Answer;
                    anAnswerDistribution.IsCorrect = distribution.IsCorrect;
                    anAnswerDistribution.TotalResponses = distribution.TotalResponses;
                    answerDistribution.ReportData.Add(anAnswerDistribution);
                }

                // The correct answer and the total correct are included only when the question
                // defines a correct answer.
                if (sessionController.CurrentTeachingSessionQuestion.Question.HasCorrectAnswer)
                {
                    answerDistribution.CorrectAnswer = sessionController.CurrentTeachingSessionQuestion.Question.AnswerString;
                    answerDistribution.TotalCorrect = sessionController.CurrentTeachingSessionQuestion.TotalCorrect;
                }

                IMessageDestination destination = MessageTransceiver.MainDestination;
                ApplicationContainer.Instance.ResolveConcrete<IMessageReceiver>().SendMessage(destination, answerDistribution);
            }
        }

        public override void Dispose()
        {
            // Deactivate removes the activation handlers first, then the constructor's handlers
            // are removed, including the view-update handler.
            Deactivate();
            IMessageRouter router = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
            router.RemoveHandler<DisplayOnScreenResponseDistributionMessage>(HandleDisplayOnScreenResponseDistributionMessage);
            router.RemoveHandler<SrsHubConnectionMessage>(HandleSrsHubConnectionMessage);
            router.RemoveHandler<SelfPacedTestStateChangeMessage>(HandleSelfPacedTestStateChangeMessage);
            router.RemoveHandler<EndSelfPacedTestCompleteMessage>(HandleEndSelfPacedTestCompleteMessage);
            router.RemoveHandler<ViewUpdateMessage>(HandleViewUpdateMessage);
            base.Dispose();
        }

        private void HandleSrsHubConnectionMessage(SrsHubConnectionMessage message)
        {
            // Only a disconnection acts, and only the response grid reacts to it.
            if (message != null && !message.IsConnected)
            {
                log.Debug("Srs hub disconnects updating the response grid");                
                if (View != null)
                {
                    View.SetResultsZoneState(responseGridReport.UpdateWhenSrsHubDisconnects());
                }
            }
        }

        private void HandleOnChanged(SrsReport report)
        {
            // Handles OnChanged from the four subscribed reports. A null state is not pushed.
            ResultsZoneState state = report.GenerateResultsZoneState();
            if (View != null && state != null)
            {
                View.SetResultsZoneState(state);
            }
        }

        private void HandleResetVotesMessage(ResetVotesMessage message)
        {
            if (message != null)
            {
                foreach (SrsReport report in reportMap.Values)
                {
                    // Each report is reset only while a view exists, because Reset is called
                    // inside the View check.
                    if (View != null)
                    {
                        View.SetResultsZoneState(report.Reset());
                    }
                }

                // A new ResetVotesMessage is forwarded to the main destination after the reports
                // are reset.
                ApplicationContainer.Instance.ResolveConcrete<IMessageReceiver>().SendMessage(MessageTransceiver.MainDestination, new ResetVotesMessage());                
            }
        }  
    }
}
