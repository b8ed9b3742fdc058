using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Threading;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Messaging;
using garviNo.Flow.Messages;
using garviNo.Flow.Services;
using FlowDomain;
using Newtonsoft.Json;
using garviNo.FlowUtils;
using garviNo.FlowUtils.Services;
using garviNo.FlowUtils.messages;
using garviNo.Flow.Views;

namespace garviNo.Flow.ViewModels
{
    /// <summary>
    /// Flow - Question statistics
    /// Overview: Class that allow to show the statistics for a question in any mode. (Session, Test)
    /// </summary>
    public class QuestionStatisticsViewModel : FlowViewModel
    {

        /// <summary>
        /// Variables for the QuestionStatics View
        /// </summary>
        #region fields

        /// <summary>
        ///  The message router.
        /// </summary>
        public IMessageRouter MessageRouter = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();

        /// <summary>
        /// The resource manager.
        /// </summary>
        public static ResourceManager Rm = new ResourceManager("garviNo.Flow.Locale.lstrings",
            System.Reflection.Assembly.Load("FlowBase"));

        /// <summary>
        /// The current mode. (Session, Test, etc..)
        /// </summary>
		private ResultsMode _currentMode;

        /// <summary>
        /// The question whose statistics are shown.
        /// </summary>
        public FlowQuestion _currentQuestion;

        /// <summary>
        /// QuestionStatisticsBar View Model 
        /// </summary>
		public Views.QuestionStatisticsBarViewModel QuestionStatisticsBarViewModel { get; set; }

        /// <summary>
        /// QuestionStatisticsPie View Model
        /// </summary>
        public QuestionStatisticsPieViewModel QuestionStatisticsPieViewModel { get; set; }

        /// <summary>
        /// QuestionStatisticsHistogram View Model
        /// </summary>
        public QuestionStatisticsHistogramViewModel QuestionStatisticsHistogramViewModel { get; set; }

        /// <summary>
        /// QuestionStatisticsParticipants View Model
        /// </summary>
		public QuestionStatisticsParticipantsViewModel QuestionStatisticsParticipantsViewModel { get; set; }

        /// <summary>
        /// QuestionStatisticsWordCloud View Model
        /// </summary>
		public QuestionStatisticsWordCloudViewModel QuestionStatisticsWordCloudViewModel { get; set; }

        /// <summary>
        /// QuestionStatisticsConstructed View Model
        /// </summary>
        public QuestionStatisticsConstructedViewModel QuestionStatisticsConstructedViewModel { get; set; }

        /// <summary>
        /// QuestionStatisticsResponseOverTime View Model
        /// </summary>
        public QuestionStatisticsResponseOverTimeViewModel QuestionStatisticsResponseOverTimeViewModel { get; set; }

        /// <summary>
        /// The content view model.
        /// </summary>
        public ContentViewModel ContentViewModel
        {
            get
            {
                return this._contentViewModel;
            }
            set
            {
                SetProperty("ContentViewModel", ref this._contentViewModel, value);
            }
        }

        /// <summary>
        /// private field for content view model.
        /// </summary>
        private ContentViewModel _contentViewModel;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="QuestionStatisticsViewModel"/> class.
        /// </summary>
        /// <param name="mode">The results mode.</param>
        public QuestionStatisticsViewModel(ResultsMode mode)
        {
            // All child view models are created before any handler is registered or SetResultsMode
            // runs, because those calls and the message handlers reach into the children right
            // away.
            QuestionStatisticsBarViewModel = new Views.QuestionStatisticsBarViewModel();
            this.QuestionStatisticsPieViewModel = new QuestionStatisticsPieViewModel();
            this.QuestionStatisticsHistogramViewModel = new QuestionStatisticsHistogramViewModel();
            this.QuestionStatisticsParticipantsViewModel = new QuestionStatisticsParticipantsViewModel();
            this.QuestionStatisticsWordCloudViewModel = new QuestionStatisticsWordCloudViewModel();
            this.QuestionStatisticsResponseOverTimeViewModel = new QuestionStatisticsResponseOverTimeViewModel();
            // Only the constructed child takes the mode at creation; it gets later mode changes
            // through SetResultsMode, and only while a Constructed_Response question is current.
            this.QuestionStatisticsConstructedViewModel = new QuestionStatisticsConstructedViewModel(mode);
            this.ContentViewModel = new ContentViewModel();
            // The edit handler is registered for the whole life of this instance, unlike the
            // statistics and end-of-question handlers, which EnableHandlers and DisableHandlers
            // switch on and off.
            MessageRouter.AddHandler<QuestionStatisticsUpdateEditQuestionMessage>(HandleQuestionStatisticsUpdateEditQuestionMessage);
            // An empty statistics object comes first so that the distribution getters have
            // something to read before any question has been set.
            _currentStats = new FlowQuestionStatistics();
            // Only a Voting instance follows questions sent to all devices; the other modes are
            // fed through SetQuestion.
            if (mode == ResultsMode.Voting)
            {
                MessageRouter.AddHandler<QuestionSendAllDevicesMessage>(HandleQuestionSendAllDevicesMessage);
            }
            // SetResultsMode is called while _currentQuestion is still null, so it sets only the
            // mode and the participants flag; setCorrectViewReport returns early with no question.
            SetResultsMode(mode);
            ChangeStringsLocalization();
        }

        /// <summary>
        /// The current mode. (Session, Test, etc..)
        /// </summary>
        public string CurrentMode
        {
            get
            {
                return _currentMode.ToString();
            }
            set
            {
                // The constructed child gets the mode text as it stood before this assignment, not
                // the incoming value.
                string _modeText = _currentMode.ToString();
                // This reads _currentQuestion without a null check, so the setter expects a
                // question to be set first.
                if (_currentQuestion.Question.QuestionType == QuestionType.ConstructedResponse)
                {
                    this.QuestionStatisticsConstructedViewModel.CurrentMode = _modeText;
                }
                SetProperty(ref _modeText, value);
            }
        }

        /// <summary>
        /// Activates the message router
        /// </summary>
		public void EnableHandlers()
        {
            // The handlers are added here and removed in DisableHandlers in matching pairs;
            // calling EnableHandlers twice without DisableHandlers in between registers them
            // twice.
            MessageRouter.AddHandler<QuestionStatisticsUpdatedMessage>(HandleQuestionStatisticsUpdated);
            MessageRouter.AddHandler<QuestionEndProcessMessage>(HandleQuestionEndProcessMessage);
        }

        /// <summary>
        /// deactivates the message router
        /// </summary>
		public void DisableHandlers()
        {
            MessageRouter.RemoveHandler<QuestionStatisticsUpdatedMessage>(HandleQuestionStatisticsUpdated);
            MessageRouter.RemoveHandler<QuestionEndProcessMessage>(HandleQuestionEndProcessMessage);
        }

        /// <summary>
        /// The current section in the statistic view model.
        /// </summary>
		public Section _currentSection;

        /// <summary>
        /// The current section. (Bars, Pie, Participants, WordCloud, Answer Over Time)
        /// </summary>
        /// <value>
        /// The current section.
        /// </value>
        public string CurrentSection
        {
            get
            {
                return this._currentSection.ToString();
            }
            set
            {
				string _sectiontext = this._currentSection.ToString();
				SetProperty(ref _sectiontext, value);
            }
        }

        /// <summary>
        /// flag to determine if the user went here from the session management ui
        /// </summary>
        private bool _IfInSessionManagement;

        /// <summary>
        /// enables ui for session management
        /// </summary>
        /// <value><c>true</c> if [if in session management]; otherwise, <c>false</c>.</value>
        public bool IfInSessionManagement
        {
            get
            {
                return _IfInSessionManagement;
            }
            set { SetProperty(ref _IfInSessionManagement, value); }
        }

        /// <summary>
        /// fucntion for switching to Bars Statistics section
        /// </summary>
        public void ClickShowBarStatistics()
        {
            ChangeSection(Section.Bars);
        }

        /// <summary>
        /// fucntion for switching to Pie Statistics section
        /// </summary>
        public void ClickShowPieStatistics()
        {
            ChangeSection(Section.Pie);
        }

        /// <summary>
        /// fucntion for switching to Histogram Statistics section
        /// </summary>
        public void ClickShowHistogramStatistics()
        {
            ChangeSection(Section.Histogram);
        }

        /// <summary>
        /// fucntion for switching to Participants Statistics section
        /// </summary>
        public void ClickShowParticipantsStatistics()
        {
            ChangeSection(Section.Participants);
            // The null check runs after ChangeSection, so switching to Participants works even
            // when no question is set; only the drawing selection clearing needs a question.
            if (_currentQuestion != null && _currentQuestion.getQuestionDefinition().QuestionType ==
                QuestionType.ConstructedResponse)
            {
                this.QuestionStatisticsConstructedViewModel.UnselectAll();
            }
        }

        /// <summary>
        /// fucntion for switching to WordCloud Statistics section
        /// </summary>
        public void ClickShowWordCloudStatistics()
        {
            ChangeSection(Section.Cloud);
        }

        /// <summary>
        /// fucntion for switching to ResponseOverTime Statistics section
        /// </summary>
        public void ClickShowResponseOverTimeStatistics()
        {
            ChangeSection(Section.ResponseOverTime);
        }

        /// <summary>
        /// fucntion for switching to Constructed Statistics section
        /// </summary>
        public void ClickShowConstructedStatistics()
        {
            ChangeSection(Section.Constructed);
        }

        /// <summary>
        /// fucntion for switching to the question preview section
        /// </summary>
        public void ClickShowQuesionPreview()
        {
            ChangeSection(Section.Preview);
            // The preview script functions run after ChangeSection, so the section and the preview
            // content are already in place when they run.
            ExecuteScriptFunction("SetDefaultResizeImage");
            ExecuteScriptFunction("InitContentViewer");
        }

        /// <summary>
        /// Constructed_Response
        /// </summary>
        private string _crpage = string.Empty;


        /// <summary>
        /// The start item of the current paginated page
        /// </summary>
		private int CRViewersStartItem;

        /// <summary>
        /// The Constructed_Response page showing in the ViewManager or File Explorer
        /// </summary>
        public string ConstructedViewPage
        {
            get
            {
                return _crpage;
            }
            set
            {
                SetProperty(ref _crpage, value);
            }
        }

        /// <summary>
        /// retunrns the page text for an constructed response answer
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private string getPageTextForValue(int value)
        {
            // The lock is on the dictionary instance in use; updateConstructedViewPageLimits swaps
            // in a new instance, so a reader holding the old one finishes on the old ranges.
            lock (_constructedViewPages)
            {
                // A linear scan by value: each start index maps to exactly one label, so the first
                // match is the only match. An index that starts no page returns an empty string.
                foreach (var page in _constructedViewPages)
                {
                    if (page.Value == value)
                    {
                        return page.Key;
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// The Constructed_Response maximum pages
        /// </summary>
        private int _crTotalPages = 0;

        /// <summary>
        /// Gets or sets the constructed response maximum pages
        /// </summary>
        public int ConstructedViewTotalPages
        {
            get
            {
                return _crTotalPages;
            }
            set
            {
                SetProperty(ref _crTotalPages, value);
            }
        }

        /// <summary>
        /// The Constructed_Response pages ranges forPaging combobox
        /// </summary>
        public IEnumerable<KeyValuePair<string, int>> _constructedViewPages =
            new Dictionary<string, int>();

        /// <summary>
        /// The Constructed_Response pagination ranges
        /// </summary>
        public IEnumerable<KeyValuePair<string, int>> ConstructedViewPages
        {
            get
            {
                // The lock is held across each yield, so it stays taken for as long as the caller
                // has not finished the enumeration.
                lock (_constructedViewPages)
                {
                    foreach (var page in _constructedViewPages)
                    {
                        yield return page;
                    }
                }
            }
        }

        /// <summary>
        /// The Constructed_Response Viewers Per Page
        /// </summary>
		private int CRViewersPerPage = 30;

        /// <summary>
        /// set the Constructed view page to be viewed at the CR Viewers/ File Explorer Views
        /// </summary>
        /// <param name="page"></param>
        public void setSelectedContructedViewPage(string page)
        {
            // The page argument is the start index held as the value of a page entry, not the
            // label, e.g. "30" for the page labelled "31-60".
            FlowViewModel.log.Debug("CR Page selected:" + page);
            try
            {
                // A value that does not parse throws here and is swallowed below, so the current
                // page and viewers stay as they were.
                CRViewersStartItem = int.Parse(page);
				ConstructedViewPage = getPageTextForValue(CRViewersStartItem); 
				// Viewers are rebuilt from the new start index; if the view has not loaded yet
				// this only marks the content as pending.
				setCRViewersContentForQuestion(_currentQuestion);
            }
            catch (Exception)
            {
                //Do not process a wrong command
            }
        }

        /// <summary>
        /// updates the maximun pages and page dropd own options
        /// </summary>
        /// <param name="maxDevices"></param>
        private void updateConstructedViewPageLimits(int maxDevices)
        {
            // Builds a new dictionary and swaps it in whole, so the public page list never shows a
            // half-filled set of ranges.
            var _constructedViewPagesHolder = new Dictionary<string, int>();
            // Any range change takes the viewer back to the first page.
            CRViewersStartItem = 0;
            int start = 0;
            int end = 0;
            // With at most one page of devices there is a single entry, e.g. 12 devices gives
            // "1-12" starting at 0. With 0 responses the single entry reads "1-0".
            if (maxDevices <= CRViewersPerPage)
            {
                _constructedViewPagesHolder.Add("1-" + maxDevices, 0);
            }
            else
            {
                // The bound is inclusive so that a last partial page is reached; with 65 devices
                // and 30 per page pgNmbr runs 0 to 2 and gives "1-30"→0, "31-60"→30, "61-65"→60.
                for (int pgNmbr = 0; pgNmbr <= maxDevices / CRViewersPerPage; pgNmbr++)
                {

                    start = (pgNmbr * CRViewersPerPage) + 1;
                    // Needed when the count is an exact multiple of the page size: with 60 devices
                    // pgNmbr 2 would start at 61, past the last device, so the loop stops with two
                    // pages.
                    if (start > maxDevices)
                        break;

                    end = (pgNmbr + 1) * CRViewersPerPage;
                    // The last page is cut at the device count instead of running to a full page.
                    if (end > maxDevices)
                        end = maxDevices;

                    // Labels are 1-based for display while the value is the 0-based start index
                    // that Skip uses in setCRViewersContentForQuestion.
                    _constructedViewPagesHolder.Add(start + "-" + end, start - 1);
                }
            }
            _constructedViewPages = _constructedViewPagesHolder;
            ConstructedViewTotalPages = _constructedViewPagesHolder.Count;
            // The page list is raised by hand because it has no setter of its own that would
            // notify.
            RaisePropertyChanged("ConstructedViewPages");
            // Page value 0 always exists after the lines above, so the selected label becomes the
            // first range.
            ConstructedViewPage = getPageTextForValue(0);

        }

        /// <summary>
        /// updates the current section and calls the change funtion specific to that section
        /// </summary>
        /// <param name="section"></param>
        private void ChangeSection(Section section)
        {
            // The first switch tears down the section being left; only the constructed and
            // participants children hold message handlers, so only they are disabled. An unknown
            // current section throws before anything changes.
            switch (_currentSection)
            {
                case Section.Bars:
                    break;
                case Section.Pie:
                    break;
                case Section.Histogram:
                    //Histogram
                    break;
                case Section.ResponseOverTime:
                    //Line Graph
                    break;
                case Section.Cloud:
                    //CloudTags
                    break;
                case Section.Constructed:
                    //Constructed
                    this.QuestionStatisticsConstructedViewModel.DisableHandlers();
                    break;
                case Section.Participants:
                    //Participants
                    this.QuestionStatisticsParticipantsViewModel.DisableHandlers();
                    break;
                case Section.Preview:
                    //Preview
                    break;
                default:
					throw new ArgumentOutOfRangeException ();
            }

            // Change the Section
            _currentSection = section;

            switch (_currentSection)
            {
                case Section.Bars:
                    #region "FlowBaseConfig Updating"

                    // SelectedReport is kept in FlowBaseConfig so that setCorrectViewReport can
                    // reopen the same report for the next question.
                    FlowBaseConfig.SelectedReport = FlowReportType.Bars;

                    SetLocalizationsInBarsChart();

                    #endregion
                    break;
                case Section.Pie:

                    #region "FlowBaseConfig Updating"

                    FlowBaseConfig.SelectedReport = FlowReportType.Pie;

                    SetPieLocalizations();

                    #endregion
                    break;
                case Section.Histogram:
                    #region "FlowBaseConfig Updating"

                    FlowBaseConfig.SelectedReport = FlowReportType.Histogram;

                    SetHistogramLocalizations();

                    #endregion
                    break;

                case Section.ResponseOverTime:
                    #region "FlowBaseConfig Updating"

                    FlowBaseConfig.SelectedReport = FlowReportType.OverTime;

                    SetOvertimeLocalizations();

                    #endregion
                    break;
                case Section.Cloud:

                    #region "FlowBaseConfig Updating"

                    FlowBaseConfig.SelectedReport = FlowReportType.WordCloud;

                    #endregion
                    break;
                case Section.Constructed:


                    #region "FlowBaseConfig Updating"

                    FlowBaseConfig.SelectedReport = FlowReportType.ConstructedReport;

                    #endregion

                    // The constructed child is given the current question each time this section
                    // is entered.
                    this.QuestionStatisticsConstructedViewModel.InitViewModel(_currentQuestion);

                    break;
                case Section.Participants:
                    #region "FlowBaseConfig Updating"

                    // Handlers are enabled before the first update so that updates arriving during
                    // the refresh are not lost; they are disabled again in the first switch when
                    // this section is left.
                    this.QuestionStatisticsParticipantsViewModel.EnableHandlers();
                    this.QuestionStatisticsParticipantsViewModel.UpdateParticipants();

                    FlowBaseConfig.SelectedReport = FlowReportType.Students;

                    #endregion
                    break;
                case Section.Preview:

                    #region "FlowBaseConfig Updating"

                    FlowBaseConfig.SelectedReport = FlowReportType.Preview;

                    #endregion
                    break;
                default:
					// An unknown target section throws after the teardown has run and
					// _currentSection has been changed, and EndChangeSection is then skipped.
					throw new ArgumentOutOfRangeException ();
            }

            EndChangeSection();
        }

        /// <summary>
        /// called after change of section, updates javascript and strings
        /// </summary>
        private void EndChangeSection()
        {
			// The info panel script runs before the statistics refresh, and the correct-answer box
			// is hidden last, after the new chart has been drawn.
			ExecuteScriptFunction("SetQuestinoInfoPanel");

            RaisePropertyChanged("CurrentSection");
			// A section change always redraws with reset set, so no chart animation plays on a
			// switch.
			UpdateStatistics(true);

            // Session, Test and TestEnded use the srmv box; every other mode uses the qsmv box.
            if ((_currentMode == ResultsMode.Session) || (_currentMode == ResultsMode.Test) || (_currentMode ==ResultsMode.TestEnded))
            {
                ExecuteScriptFunction("srmv_hideCorrectBox");
            }
            else
            {
                ExecuteScriptFunction("qsmv_hideCorrectBox");
            }
        }

        /// <summary>
        /// The answer chart selected view
        /// </summary>
		private AnswerChartSelected _answerChartSelectedView;

        /// <summary>
        /// sets the localization values to the bar chart view model
        /// </summary>
        public void SetLocalizationsInBarsChart()
        {
            QuestionStatisticsBarViewModel.SetLocalizationsInChart();
        }

        /// <summary>
        /// sets the localization values to the histogram chart view model
        /// </summary>
        public void SetHistogramLocalizations()
        {
            this.QuestionStatisticsHistogramViewModel.SetLocalizationsInChart();
        }
        
        /// <summary>
        /// sets the localization values to the pie chart view model
        /// </summary>
        public void SetPieLocalizations()
        {
            this.QuestionStatisticsPieViewModel.SetLocalizationsInChart();
        }

        /// <summary>
        /// sets the localization values to the Overtime chart view model
        /// </summary>
        public void SetOvertimeLocalizations()
        {
            this.QuestionStatisticsResponseOverTimeViewModel.SetLocalizationsInChart();
        }

        /// <summary>
        /// Sets the teacher comment and evaluation.
        /// </summary>
		public void SetTeacherCommentAndEvaluation(string deviceId, string studentId)
        {
            /*** Reset Stat Values of Comment and Evaluations ***/
            this.QuestionStatisticsParticipantsViewModel.UpdateParticipantsTeacherEvalutaion();
            /*** Reset Comment and Evaluation of both widgets (Vote and Statistics ***/
            this.QuestionStatisticsConstructedViewModel.CRViewManagerViewModel.RefreshControlBox(deviceId, studentId);
            /*** Add the new Comment if any ***/
            this.QuestionStatisticsConstructedViewModel.CRViewManagerViewModel.AddTeacherComment(deviceId, studentId);
        }

        /// <summary>
        /// HandleQuestionEndProcessMessage to the Question Statistic View - Handles End of Question
        /// </summary>
        /// <param name="msg">Message of Type QuestionEndProcessMessage</param>
        public void HandleQuestionEndProcessMessage(QuestionEndProcessMessage msg)
        {
            // By the workflow, question end should display the results until other thing happens.
            if (FlowBaseConfig.ShowResultsOnFinish == false)
            {
                MessageRouter.HandleMessage(new EventWindowsQuestionStatisticsMessage() { Event = EventWindows.QuestionEnded });
            }

            // Update with the last question finished.
            _currentQuestion = (FlowQuestion)ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.GetLastQuestion();
            if (_currentQuestion == null)
            {
                return;
            }
            TitleDescription = _currentQuestion.getQuestionDefinition().Stem;
            TypeDescription = _currentQuestion.QuestionTypeDescription();
            ValueDescription = _currentQuestion.getQuestionDefinition().Value.ToString();

            // After the end the waiting text is replaced by the no-statistics text.
            NoDatosText = rm.GetString("qs_vm_no_statisticsr");
            NoDatosTextTf = rm.GetString("qs_vm_no_statisticsr");
            RaisePropertyChanged("NoDatosText");
            RaisePropertyChanged("NoDatosTextTf");

            // Show the final data.
            SetResultsMode(ResultsMode.QuestionEnded);
            // Participants become editable only once the question has ended; InitStatistics sets
            // them read-only again.
            QuestionStatisticsParticipantsViewModel.ReadOnly = false;
        }

        /// <summary>
        /// HandleQuestionStartMessage to the Question Statistic View - Handles End of Question
        /// </summary>
        /// <param name="msg">Message of Type QuestionStartMessage</param>
		public void HandleQuestionStartMessage(QuestionStartMessage msg)
        {
            _currentQuestion = msg.question;
            // A new question after an ended one puts the view back into Voting; other modes are
            // kept.
            if (_currentMode == ResultsMode.QuestionEnded)
            {
                SetResultsMode(ResultsMode.Voting);
            }
            TitleDescription = _currentQuestion.getQuestionDefinition().Stem;
            TypeDescription = _currentQuestion.QuestionTypeDescription();
            ValueDescription = _currentQuestion.getQuestionDefinition().Value.ToString();

            NoDatosText = rm.GetString("qs_vm_wait_results");
            NoDatosTextTf = rm.GetString("qs_vm_wait_results");
            RaisePropertyChanged("NoDatosText");
            RaisePropertyChanged("NoDatosTextTf");
        }

        /// <summary>
        /// Handles the question send all devices message.
        /// </summary>
		public void HandleQuestionSendAllDevicesMessage(QuestionSendAllDevicesMessage msg)
        {
            // The question is taken from the session's last question; this handler reads it
            // without a null check, unlike HandleQuestionEndProcessMessage.
            _currentQuestion = (FlowQuestion)ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.GetLastQuestion();

            // The mode field is set directly, without SetResultsMode, so no report rerouting or
            // constructed child update happens here.
            _currentMode = ResultsMode.Voting;
            RaisePropertyChanged("CurrentMode");

            // Statistics are cleared for the new voting round before InitStatistics runs.
            _currentStats = new FlowQuestionStatistics();

            TitleDescription = _currentQuestion.getQuestionDefinition().Stem;
            TypeDescription = _currentQuestion.QuestionTypeDescription();
            ValueDescription = _currentQuestion.getQuestionDefinition().Value.ToString();

            // Hiding the right answer also refreshes the answer panel and, outside Preview, the
            // statistics.
            ShowRightAnswer = false;

            InitStatistics(true);
        }

        /// <summary>
        /// Sets the results mode.
        /// </summary>
		public void SetResultsMode(ResultsMode mode)
        {
            // The session status is read before anything changes; it decides whether the
            // participants view offers the teacher correction option.
            var currentSessionStatus = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.Status;
            _currentMode = mode;
            if (_currentQuestion != null && _currentQuestion.Question.QuestionType == QuestionType.ConstructedResponse)
            {
                this.QuestionStatisticsConstructedViewModel.SetResultsMode(_currentMode);
            }
            // The correction option is hidden only once a test has ended or is being reviewed.
            if (currentSessionStatus != FlowSessionStatus.End && currentSessionStatus != FlowSessionStatus.TestReview &&
                currentSessionStatus != FlowSessionStatus.TestReview)
            {
                this.QuestionStatisticsParticipantsViewModel.ShowCorrectTeacherOption = true;
            }
            else
            {
                this.QuestionStatisticsParticipantsViewModel.ShowCorrectTeacherOption = false;
            }
            // Rerouting runs before CurrentMode is raised and the resize script is called, so the
            // view resizes the section just chosen.
            setCorrectViewReport();
            RaisePropertyChanged("CurrentMode");
            ExecuteScriptFunction("qsv_completeResize", string.Empty);
        }

        /// <summary>
        /// Set Correct View Report according to the question
        /// </summary>
        public void setCorrectViewReport()
        {
            // Switch to the new view.
            if (_currentQuestion == null) return;

            // Image_Hot_Spot questions never get a chart section: they stay on preview if preview
            // was selected and otherwise go to participants.
            if (_currentQuestion.getQuestionDefinition().QuestionType == QuestionType.Visual &&
                FlowBaseConfig.SelectedReport == FlowReportType.Preview)
            {
                ClickShowQuesionPreview();
            }
            else if (_currentQuestion.getQuestionDefinition().QuestionType == QuestionType.Visual &&
                     FlowBaseConfig.SelectedReport != FlowReportType.Students)
            {
                ClickShowParticipantsStatistics();
            }
            else
            {
                // Each remembered report falls back to a section the question type supports;
                // Constructed_Response always lands on the constructed section, except for
                // StudentReport and TeacherPreview.
                switch (FlowBaseConfig.SelectedReport)
                {
                    case FlowReportType.Bars:
                        if (_currentQuestion != null &&
                            _currentQuestion.getQuestionDefinition().QuestionType != QuestionType.ConstructedResponse)
                        {
                            ClickShowBarStatistics();
                        }
                        else
                        {
                            ClickShowConstructedStatistics();
                        }
                        break;

                    case FlowReportType.Pie:
                        if (_currentQuestion != null &&
                            _currentQuestion.getQuestionDefinition().QuestionType != QuestionType.ConstructedResponse)
                        {
                            ClickShowPieStatistics();
                        }
                        else
                        {
                            ClickShowConstructedStatistics();
                        }
                        break;

                    case FlowReportType.OverTime:
                        // Response over time is offered for every type except Constructed_Response
                        // and Image_Hot_Spot.
                        if (_currentQuestion != null &&
                            _currentQuestion.getQuestionDefinition().QuestionType != QuestionType.ConstructedResponse &&
                            _currentQuestion.getQuestionDefinition().QuestionType != QuestionType.Visual)
                        {
                            ClickShowResponseOverTimeStatistics();
                        }
                        else if (_currentQuestion != null &&
                                 _currentQuestion.getQuestionDefinition().QuestionType ==
                                 QuestionType.ConstructedResponse)
                        {
                            ClickShowConstructedStatistics();
                        }
                        else
                        {
                            ClickShowParticipantsStatistics();
                        }
                        break;

                    case FlowReportType.Students:
                        ClickShowParticipantsStatistics();
                        break;

                    case FlowReportType.WordCloud:
                        // The word cloud is used only for HighlightText; other types that are not
                        // Constructed_Response fall back to pie.
                        if (_currentQuestion != null &&
                            _currentQuestion.getQuestionDefinition().QuestionType == QuestionType.Visual)
                        {
                            ClickShowWordCloudStatistics();
                        }
                        else if (_currentQuestion != null &&
                                 _currentQuestion.getQuestionDefinition().QuestionType != QuestionType.ConstructedResponse)
                        {
                            ClickShowPieStatistics();
                        }
                        else
                        {
                            ClickShowConstructedStatistics();
                        }
                        break;

                    case FlowReportType.Histogram:
                        // The histogram is used only for MultipleResponse; other types that are
                        // not Constructed_Response fall back to pie.
                        if (_currentQuestion != null &&
                            _currentQuestion.getQuestionDefinition().QuestionType == QuestionType.MultipleSelect)
                        {
                            ClickShowHistogramStatistics();
                        }
                        else if (_currentQuestion != null &&
                                 _currentQuestion.getQuestionDefinition().QuestionType != QuestionType.ConstructedResponse)
                        {
                            ClickShowPieStatistics();
                        }
                        else
                        {
                            ClickShowConstructedStatistics();
                        }
                        break;

                    case FlowReportType.ConstructedReport:
                        if (_currentQuestion != null &&
                            _currentQuestion.getQuestionDefinition().QuestionType == QuestionType.ConstructedResponse)
                        {
                            ClickShowConstructedStatistics();
                        }
                        else
                        {
                            ClickShowPieStatistics();
                        }
                        break;
                    case FlowReportType.Preview:
                        // Preview is kept only when the screen was opened from session management;
                        // otherwise it falls back to pie.
                        if (this.IfInSessionManagement)
                        {
                            ClickShowQuesionPreview();
                        }
                        else
                        {
                            ClickShowPieStatistics();
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Gets the question.
        /// </summary>
		public FlowQuestion GetQuestion()
        {
            return _currentQuestion;
        }

        /// <summary>
        /// Unset Current Question
        /// </summary>
        public void UnSetQuestion()
        {
            // Viewers are removed before the question is cleared so that they are not left showing
            // drawings of a question that is gone.
            this.QuestionStatisticsConstructedViewModel.CRViewManagerViewModel.RemoveAllViewers();
            _currentQuestion = null;
            RaisePropertyChanged("CurrentQuestion");
        }
        /// <summary>
        /// ViewManager - The Constructed Response view manager.
        /// </summary>
        /// <param name="q">The question.</param>
        private void setCRViewersContentForQuestion(FlowQuestion q)
        {
            /**** Set the Background images in the Constructed Response Window ***/
            /**** Set the Need content to true so we can call this method at the end of the load event. ***/
            /**** When the Constructed_Response answers comes ***/
            if (_viewIsReady == false)
            {
                _needsToSetCRContent = true;
                return;
            }
            // The background is set before the viewers are added so that every viewer shows it.
            this.QuestionStatisticsConstructedViewModel.SetBackground(q.getQuestionDefinition().QuestionExtContent);

            /**** Remove old viewers ***/
            /**** Load again the new viewers based on count ***/
            /**** Wiating for the loading event to get the canvas height ***/
            this.QuestionStatisticsConstructedViewModel.CRViewManagerViewModel.RemoveAllViewers();
            this.QuestionStatisticsConstructedViewModel.CRViewManagerViewModel.SuspendLayout(true);
            this.QuestionStatisticsConstructedViewModel.CRViewManagerViewModel.CurrentQuestion = q;
            // Only the current page is loaded: CRViewersStartItem responses are skipped and at
            // most CRViewersPerPage are taken, e.g. start 30 loads responses 31 to 60.
            foreach (FlowResponse response in q.StudentResponses.Skip(CRViewersStartItem).Take(CRViewersPerPage))
            {
                // A student with no response takes a place in the page count but gets no viewer,
                // so a page can show fewer than CRViewersPerPage viewers.
                if (response.Response == null)
                {
                    continue;
                }
                string deviceId = ((FlowParticipant)response.TeachingSessionStudent).FlowDevice.DeviceId;
                string teacherInfo = response.TeachingSessionStudent.Student.StudentId + " - " + response.TeachingSessionStudent.Student.FirstName + " " + response.TeachingSessionStudent.Student.LastName;

                /**** In case go back this will be true so not viewers will be shown and loaded ***/
                if (ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.Status != FlowSessionStatus.TestReview &&
                    ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.Status != FlowSessionStatus.TestReview &&
                    ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.Status != FlowSessionStatus.End)
                {
                    /*** Load a new CRViewer Control based only on count ***/
                    this.QuestionStatisticsConstructedViewModel.CRViewManagerViewModel.AddViewer(deviceId, teacherInfo, rm.GetString("crvm_load_error"));

                    /*** Load the shapes based on the values for this client ***/
                    this.QuestionStatisticsConstructedViewModel.DrawShapesForDevice(deviceId, response.Response);

                    /*** Load the student answer it the CRControl Box ***/
                    this.QuestionStatisticsConstructedViewModel.CRViewManagerViewModel.SetStudentAnswer(deviceId, response.Comment, response.TeacherValue.ToString());
                }
            }
            this.QuestionStatisticsConstructedViewModel.CRViewManagerViewModel.SuspendLayout(false);
            this.QuestionStatisticsConstructedViewModel.CRViewManagerViewModel.DoLayout();
        }

        /// <summary>
        /// Removes the question information.
        /// </summary>
        public void RemoveQuestionInformation()
        {
            _currentQuestion = null;
        }

        /// <summary>
        /// Sets the Question.
        /// </summary>
        /// <param name="q">The question.</param>
        public void SetQuestion(FlowQuestion q)
        {
            _currentQuestion = q;
            // The thread culture is set from the configured language before the statistics are
            // built, so labels and numbers come out in that language.
            var iso = LocalizationUtils.fromAmbiguougToDisambiguated[FlowBaseConfig.IsoLenguage];
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(iso);
            Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(iso);

            // Statistics are built before InitStatistics and the participants update, which read
            // them.
            _currentStats = q.getQuestionStatistics(ShowRightAnswer);

            TitleDescription = _currentQuestion.getQuestionDefinition().Stem;
            TypeDescription = _currentQuestion.QuestionTypeDescription();
            ValueDescription = _currentQuestion.getQuestionDefinition().Value.ToString();

            InitStatistics(true);

            QuestionStatisticsParticipantsViewModel.SetQuestion(q);
            // Constructed_Response questions always show the right answer in the participants
            // view; the page ranges are built before the viewers, because the viewers use the
            // start index those ranges reset to 0.
            if (q.Question.QuestionType == QuestionType.ConstructedResponse)
            {
                updateConstructedViewPageLimits(q.StudentResponses.Count);
                QuestionStatisticsParticipantsViewModel.SetShowRightAnswer(true);
                setCRViewersContentForQuestion(q);
            }
            else
            {
                QuestionStatisticsParticipantsViewModel.SetShowRightAnswer(ShowRightAnswer);
            }

            switch (q.Question.QuestionType)
            {
                case QuestionType.ShortAnswer:
                    break;
                case QuestionType.MultipleChoice:
                    break;
                case QuestionType.MultipleSelect:
                    break;
                case QuestionType.Numeric:
                    break;
                case QuestionType.TrueFalse:
                    break;
                case QuestionType.YesNo:
                    break;
                case QuestionType.Survey:
                    break;
                case QuestionType.ConstructedResponse:
                    // Resize and load data.
                    break;
                case QuestionType.Visual:
                    // Resize and load data.
                    break;
                default:
					// Any question type not listed throws, after all the setup above has run.
					throw new ArgumentOutOfRangeException ();
            }
        }

        /// <summary>
        /// true when votes were received for the current question
        /// </summary>
        private bool _hasVotes;

        /// <summary>
        /// Initializes the statistics.
        /// </summary>
        /// <param name="reset">if set to <c>true</c> [reset].</param>
        private void InitStatistics(bool reset)
        {
            FlowSessionStatus currentSession = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.Status;

            // Once a test has ended or is under review the waiting text is shown; otherwise the
            // no-statistics text is shown.
            if (currentSession == FlowSessionStatus.End || currentSession == FlowSessionStatus.TestReview ||
                currentSession == FlowSessionStatus.TestReview)
            {
                NoDatosText = rm.GetString("qs_vm_wait_results");
                NoDatosTextTf = rm.GetString("qs_vm_wait_results");
            }
            else
            {
                NoDatosText = rm.GetString("qs_vm_no_statisticsr");
                NoDatosTextTf = rm.GetString("qs_vm_no_statisticsr");
            }



            // Cleared so that the next statistics update redraws without animation until a vote
            // has been received.
            _hasVotes = false;

            #region "Session Management Editable"
            switch (_currentQuestion.getQuestionDefinition().QuestionType)
            {
                case QuestionType.ConstructedResponse:
                    this.QuestionStatisticsParticipantsViewModel.IsConstructed = true;
                    // Old drawing viewers are removed here; they are rebuilt by
                    // setCRViewersContentForQuestion.
                    this.QuestionStatisticsConstructedViewModel.CRViewManagerViewModel.RemoveAllViewers();
                    break;
                case QuestionType.Visual:
                    this.QuestionStatisticsParticipantsViewModel.IsConstructed = false;
                    break;
                default:
                    this.QuestionStatisticsParticipantsViewModel.IsConstructed = false;
                    break;
            }
            #endregion

            // The type is stored as its enum name, which is what the view compares against.
            _currentQuestionType = _currentQuestion.getQuestionDefinition().QuestionType.ToString();
            RaisePropertyChanged("CurrentQuestionType");
            RaisePropertyChanged("CurrentSection");

			// The histogram selection is cleared so that a new question starts from its own
			// correct answers.
			_histogramCharSelected = string.Empty;
            QuestionStatisticsParticipantsViewModel.ReadOnly = true;
        }

        /// <summary>
        /// change the language in strings and localizations (changes in every additional viewmodel)
        /// </summary>
        /// <param name="msg"></param>
        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization();
        }
        /// <summary>
        /// change the language in strings 
        /// </summary>
        /// <param name="silentChange"></param>
        public override sealed void ChangeStringsLocalization(bool silentChange = false)
        {

            // Labels are filled first so they change even when no question is set.
            RightAnswerText = rm.GetString("qs_vm_l_right_answer");
            NoDatosText = rm.GetString("qs_vm_wait_results");
            NoDatosTextTf = rm.GetString("qs_vm_wait_results");

            PieTooltip = rm.GetString("tooltip_stats_pie");
            BarrTooltip = rm.GetString("tooltip_stats_bars");
            HistogramTooltip = rm.GetString("tooltip_stats_histogram");
            ConstructedTooltip = rm.GetString("tooltip_stats_constructed");
            ParticipantsTooltip = rm.GetString("tooltip_stats_participants");
            WordCloudTooltip = rm.GetString("tooltip_stats_word");
            ResponseOvertimeTooltip = rm.GetString("tooltip_stats_response");
            PreviewTooltip = rm.GetString("tag_qprops_contenttype");

            ValueDescriptionText = Rm.GetString("sr_quest_quesiton_value");

            PageDescription = Rm.GetString("qs_co_table_stud");


            // With no question there is no chart to redraw for the new language.
            if (_currentQuestion == null) return;


            #region "FlowBaseConfig Updating"

            // Only the four chart sections are reopened, so their chart labels are set again in
            // the new language; other sections keep their texts until they are entered again.
            switch (FlowBaseConfig.SelectedReport)
            {
                case FlowReportType.Histogram:
                    ClickShowHistogramStatistics();
                    break;
                case FlowReportType.OverTime:
                    ClickShowResponseOverTimeStatistics();
                    break;
                case FlowReportType.Pie:
                    ClickShowPieStatistics();
                    break;
                case FlowReportType.Bars:
                    ClickShowBarStatistics();
                    break;
            }

            #endregion
        }

        /// <summary>
        /// change the touch mode strings
        /// </summary>
        /// <param name="msg"></param>
        public override void HandleChangeToTouchMode(TouchModeMessage msg)
        {
        }

        /// <summary>
        /// close the view
        /// </summary>
        public override void Close()
        {
        }

        /// <summary>
        /// indicates is the CRViewer and CRViewManager views are readblay
        /// </summary>
        private bool _viewIsReady = false;

        /// <summary>
        /// indicates if the CRViewer and CRViewManager is waiting for the view to load so 
        /// it can set its content
        /// </summary>
        private bool _needsToSetCRContent = false;

        /// <summary>
        /// Sets the parameter _viewIsReady to true
        /// </summary>
        public void ViewIsReady()
        {
            // Content requested before the view loaded is loaded once now; the flag is cleared
            // before the call so it is not replayed twice.
            _viewIsReady = true;
            //when viewmodel is waiting for load event of view
            if (_needsToSetCRContent)
            {
                _needsToSetCRContent = false;
                if (_currentQuestion != null)
                {
                    setCRViewersContentForQuestion(_currentQuestion);
                }
            }
        }
        #region "++ View Information ++"

        #region "Labels"

        /// <summary>
        /// right answer text to be shown the the txt blick in the view
        /// </summary>
        private string _rightAnswerText;
        /// <summary>
        /// gets or sets the text of the lable "right answer"
        /// </summary>
        public string RightAnswerText
        {
            get
            {
                return _rightAnswerText;
            }
            set
            {
                SetProperty(ref _rightAnswerText, value);
            }
        }
        #endregion

        #region "X Axis Control"

        /// <summary>
        /// current question type
        /// </summary>
        private string _currentQuestionType;

        public string CurrentQuestionType
        {
			get { return _currentQuestionType; } 
			set { SetProperty (ref _currentQuestionType, value); }
        }
        #endregion

        #endregion

        #region "ReadOnly Modifications"
        private bool _readOnly;

        /// <summary>
        /// Gets or sets a value indicating whether [read only].
        /// </summary>
        /// <value><c>true</c> if [read only]; otherwise, <c>false</c>.</value>
        public bool ReadOnly
        {
            get { return _readOnly; }
            set { SetProperty(ref _readOnly, value); }
        }
        #endregion

        #region "Only display in activeBoard"

        /// <summary>
        /// true when there is no information to show
        /// </summary>
        private bool _NoDatos;
        /// <summary>
        /// true when ther is information to show
        /// </summary>
        private bool _SiDatos;
        /// <summary>
        ///  true to show the "no information" text for true false and word cloud questions
        /// </summary>
        private bool _SiDatosTf;
        /// <summary>
        /// true to thide the "no information" text for true false and word cloud questions
        /// </summary>
        private bool _NoDatosTf;
        /// <summary>
        ///  the text to show when there is no information
        /// </summary>
        private string _NoDatosText;
        /// <summary>
        /// the text to show when there is no information in the true false or word cloud qestion
        /// </summary>
        private string _NoDatosTextTf;


        /// <summary>
        /// true when there is no information to show
        /// </summary>
        /// <value><c>true</c> if [no datos]; otherwise, <c>false</c>.</value>
        public bool NoDatos
        {
            get
            {
                return _NoDatos;
            }

            set { SetProperty(ref _NoDatos, value); }
        }

        /// <summary>
        /// true when ther is information to show
        /// </summary>
        /// <value><c>true</c> if [si datos]; otherwise, <c>false</c>.</value>
        public bool SiDatos
        {
            get
            {
                return _SiDatos;
            }

            set { SetProperty(ref _SiDatos, value); }
        }

        /// <summary>
        /// true to show the "no information" text for true false and word cloud questions
        /// </summary>
        /// <value><c>true</c> if [si datos tf]; otherwise, <c>false</c>.</value>
        public bool SiDatosTf
        {
            get
            {
                return _SiDatosTf;
            }

            set { SetProperty(ref _SiDatosTf, value); }
        }

        /// <summary>
        /// true to thide the "no information" text for true false and word cloud questions
        /// </summary>
        /// <value><c>true</c> if [no datos tf]; otherwise, <c>false</c>.</value>
        public bool NoDatosTf
        {
            get
            {
                return _NoDatosTf;
            }

            set { SetProperty(ref _NoDatosTf, value); }
        }

        /// <summary>
        ///  the text to show when there is no information
        /// </summary>
        /// <value>The no datos text.</value>
        public string NoDatosText
        {
            get
            {
                return _NoDatosText;
            }
            set
            {
                SetProperty(ref _NoDatosText, value);
            }
        }

        /// <summary>
        /// the text to show when there is no information in the true false or word cloud qestion
        /// </summary>
        /// <value>The no datos tf text.</value>
        public string NoDatosTextTf
        {
            get
            {
                return _NoDatosTextTf;
            }
            set
            {
                SetProperty(ref _NoDatosTextTf, value);
            }
        }

        #endregion

        #region "Section Buttons Tooltips"

        /// <summary>
        /// the text of the tooltip for the pie button
        /// </summary>
        private string _PieTooltip;
        /// <summary>
        /// the text of the tooltip for the bar button
        /// </summary>
        private string _BarrTooltip;
        /// <summary>
        /// the text of the tooltip for the histogram button
        /// </summary>
        private string _HistogramTooltip;
        /// <summary>
        /// the text of the tooltip for the constructed button
        /// </summary>
        private string _ConstructedTooltip;
        /// <summary>
        /// the text of the tooltip for the participants button
        /// </summary>
        private string _ParticipantsTooltip;
        /// <summary>
        /// the text of the tooltip for the worldcloud button
        /// </summary>
        private string _WordCloudTooltip;
        /// <summary>
        /// the text of the tooltip for the reseponse over time button
        /// </summary>
        private string _ResponseOvertimeTooltip;
        /// <summary>
        /// the text of the tooltip for the preview button
        /// </summary>
        private string _PreviewTooltip;

        /// <summary>
        /// the text of the tooltip for the pie button
        /// </summary>
        /// <value>The pie tooltip.</value>
        public string PieTooltip
        {
            get
            {
                return _PieTooltip;
            }
            set { SetProperty(ref _PieTooltip, value); }
        }

        /// <summary>
        /// the text of the tooltip for the bar button
        /// </summary>
        /// <value>The barr tooltip.</value>
        public string BarrTooltip
        {
            get
            {
                return _BarrTooltip;
            }
            set { SetProperty(ref _BarrTooltip, value); }
        }

        /// <summary>
        /// the text of the tooltip for the histogram button
        /// </summary>
        /// <value>The histogram tooltip.</value>
        public string HistogramTooltip
        {
            get
            {
                return _HistogramTooltip;
            }
            set { SetProperty(ref _HistogramTooltip, value); }
        }

        /// <summary>
        /// the text of the tooltip for the constructed button
        /// </summary>
        /// <value>The constructed tooltip.</value>
        public string ConstructedTooltip
        {
            get
            {
                return _ConstructedTooltip;
            }
            set { SetProperty(ref _ConstructedTooltip, value); }
        }

        /// <summary>
        /// the text of the tooltip for the participants button
        /// </summary>
        /// <value>The participants tooltip.</value>
        public string ParticipantsTooltip
        {
            get
            {
                return _ParticipantsTooltip;
            }
            set { SetProperty(ref _ParticipantsTooltip, value); }
        }

        /// <summary>
        /// the text of the tooltip for the worldcloud button
        /// </summary>
        /// <value>The word cloud tooltip.</value>
        public string WordCloudTooltip
        {
            get
            {
                return _WordCloudTooltip;
            }
            set { SetProperty(ref _WordCloudTooltip, value); }
        }

        /// <summary>
        /// the text of the tooltip for the reseponse over time button
        /// </summary>
        /// <value>The response overtime tooltip.</value>
        public string ResponseOvertimeTooltip
        {
            get
            {
                return _ResponseOvertimeTooltip;
            }
            set { SetProperty(ref _ResponseOvertimeTooltip, value); }
        }

        /// <summary>
        /// the text of the tooltip for the preview button
        /// </summary>
        /// <value>The preview tooltip.</value>
        public string PreviewTooltip
        {
            get
            {
                return _PreviewTooltip;
            }
            set { SetProperty(ref _PreviewTooltip, value); }
        }

        #endregion "Section Buttons Tooltips"

        private bool _showRightAnswerPanel;

        /// <summary>
        /// If True, the show right answer panel show.
        /// </summary>
        public bool ShowRightAnswerPanel
        {
            get
            {
                return _showRightAnswerPanel;
            }

            set { SetProperty(ref _showRightAnswerPanel, value); }
        }

        /// <summary>
        /// value description text
        /// </summary>
        private string _valueDescriptionText;
        /// <summary>
        /// Gets or sets the value description text.
        /// </summary>
        /// <value>The value description text.</value>
        public string ValueDescriptionText
        {
            get
            {
                return _valueDescriptionText;
            }

            set { SetProperty(ref _valueDescriptionText, value); }
        }

        /// <summary>
        /// the title of the question for labels
        /// </summary>
        private string _titleDescription;
        /// <summary>
        /// Gets or sets the title description.
        /// </summary>
        /// <value>The title description.</value>
        public string TitleDescription
        {
            get
            {
                return _titleDescription;
            }

            set { SetProperty(ref _titleDescription, value); }
        }

        private string _typeDescription;
        /// <summary>
        /// Gets or sets the type description.
        /// </summary>
        /// <value>The type description.</value>
        public string TypeDescription
        {
            get
            {
                return _typeDescription;
            }

            set { SetProperty(ref _typeDescription, value); }
        }

        private string _valueDescription;
        /// <summary>
        /// Gets or sets the value description.
        /// </summary>
        /// <value>The value description.</value>
        public string ValueDescription
        {
            get
            {
                return _valueDescription;
            }

            set { SetProperty(ref _valueDescription, value); }
        }

        private string _pageDescription;
        /// <summary>
        /// Gets or sets the page description.
        /// </summary>
        /// <value>The page description.</value>
        public string PageDescription
        {
            get
            {
                return _pageDescription;
            }

            set { SetProperty(ref _pageDescription, value); }
        }

        /// <summary>
        /// The flag to set if correct answer is set
        /// </summary>
        private bool _showRightAnswer;

        /// <summary>
        /// set a new value  to the show right answer view model
        /// </summary>
        /// <value><c>true</c> if [show right answer]; otherwise, <c>false</c>.</value>
        public bool ShowRightAnswer
        {
            get
            {
                return _showRightAnswer;
            }
            set
            {
                // The field is set and notified before the refresh so that the statistics are
                // built with the new value.
                _showRightAnswer = value;
                RaisePropertyChanged("ShowRightAnswer");
                UpdateRighAnswerPanel();
                // In Preview there is no chart to update.
                if (_currentSection != Section.Preview)
                {
                    QuestionStatisticsUpdated();
                }
            }
        }

        /// <summary>
        /// updates the right answer panel to be shown in the bar and pie charts
        /// </summary>
        public void UpdateRighAnswerPanel()
        {
            if (_currentQuestion == null)
            {
                return;
            }
            // The panel is never shown for Constructed_Response questions, whatever the flag says.
            ShowRightAnswerPanel = _currentQuestion.Question.QuestionType != QuestionType.ConstructedResponse && _showRightAnswer ;
            RaisePropertyChanged("ShowRightAnswerPanel");
            if (ShowRightAnswerPanel)
            {
                GetCorrectAnswerText();
            }
        }

        /// <summary>
        /// The correct answer found and set in RightAnswerTextAnswer
        /// </summary>
        private void GetCorrectAnswerText()
        {
            var correctAnswers = _currentQuestion.GetCorrectAnswers();
            // Builds "label: answer"; with no correct answers the answer part is the none text.
            _rightAnswerTextAnswer = Rm.GetString("qs_vm_l_right_answer") + ": ";

            if (correctAnswers.Count == 0)
            {
                _rightAnswerTextAnswer += FlowViewModel.rm.GetString("newq_none");
            }
            else
            {
                switch (_currentQuestion.Question.QuestionType)
                {
                    case QuestionType.TrueFalse:
                        string correctAnswer = correctAnswers.ElementAt(0).Answer;
                        // True/false answers may be stored as digits or letters, so "1" or "A"
                        // means true and "2" or "B" means false; any other value shows none.
                        if (correctAnswer == "1" || correctAnswer == "A")
                        {
                            _rightAnswerTextAnswer += Rm.GetString("newq_true");
                        }
                        else if (correctAnswer == "2" || correctAnswer == "B")
                        {
                            _rightAnswerTextAnswer += Rm.GetString("newq_false");
                        }
                        else
                        {
                            _rightAnswerTextAnswer += Rm.GetString("newq_none");
                        }
                        break;
                    case QuestionType.MultipleSelect:
                        // Multiple response lists every answer flagged correct, back to back with
                        // no separator, e.g. "AC".
                        foreach (var a in correctAnswers.Where(a => a.IsCorrect))
                        {
                            _rightAnswerTextAnswer += a.Answer;
                        }
                        break;
                    case QuestionType.MultipleChoice:
                        // Multiple choice lists only answers worth 100 percent.
                        foreach (var a in correctAnswers.Where(a => a.PercentValue == 100))
                        {
                            _rightAnswerTextAnswer += a.Answer;
                        }
                        break;
                    case QuestionType.Visual:
                        // Highlight answers are separated by a comma, with none after the last,
                        // e.g. "red, blue".
                        foreach (var a in correctAnswers)
                        {
                            _rightAnswerTextAnswer += a.Answer;
                            if (correctAnswers.IndexOf(a) != correctAnswers.Count - 1)
                            {
                                _rightAnswerTextAnswer += ", ";
                            }
                        }
                        break;
                    case QuestionType.Numeric:
                        // Numeric answers show the first answer and the error margin, e.g.
                        // "12±0.5".
                        _rightAnswerTextAnswer += (_currentQuestion.getQuestionDefinition().Answers.ElementAt(0).Answer +
                                                   "±" + _currentQuestion.getQuestionDefinition().ErrorMargin);
                        break;

                }
            }
            RaisePropertyChanged("RightAnswerTextAnswer");
        }

        #region "++ Statistics Fields - Bars ++"

        /// <summary>
        /// The curren stats of this question
        /// </summary>
        private FlowQuestionStatistics _currentStats;

        /// <summary>
        /// Gets the answer distribution from the chart.
        /// </summary>
        /// <value>The answer distribution stats.</value>
        public IEnumerable<KeyValuePair<string, double>> AnswerDistributionStats
        {
            get { return _currentStats != null ? _currentStats.AnswerDistribution : new List<KeyValuePair<string, double>>(); }
        }


        /// <summary>
        /// Gets the histogram question distribution stats.
        /// </summary>
        /// <value>The answer distribution stats hist.</value>
        public IEnumerable<KeyValuePair<string, double>> AnswerDistributionStatsHist
        {
            // These getters read _currentStats without a null check; the constructor and the
            // handlers above always set it first.
            get { return _currentStats.AnswerHistogramDistribution; }
        }

        /// <summary>
        /// Gets the answer distribution over time.
        /// </summary>
        /// <value>The answer distribution stats time.</value>
        public IEnumerable<KeyValuePair<string, double>> AnswerDistributionStatsTime
        {
            get { return _currentStats.AnswerOverTimeDistribution; }
        }

        /// <summary>
        /// Gets the response correctness over time.
        /// </summary>
        /// <value>The response correctness over time..</value>
        public IEnumerable<bool> ResponseIsCorrectTime
        {
            get { return _currentStats.ResponseIsCorrectTime; }
        }
        /// <summary>
        /// Gets the answer is correct.
        /// </summary>
        /// <value>The answer is correct.</value>
        public IEnumerable<bool> AnswerIsCorrect
        {
            get { return _currentStats.AnswerIsCorrect; }
        }
        /// <summary>
        /// Gets the answer is correct for Histogram
        /// </summary>
        /// <value>The answer is correct.</value>
        public IEnumerable<bool> AnswerIsCorrectHistogram
        {
            get { return _currentStats.AnswerIsCorrectHistogram; }
        }

        /// <summary>
        /// Handles the question statistics update edit question message.
        /// </summary>
        /// <param name="msg">The message.</param>
        public void HandleQuestionStatisticsUpdateEditQuestionMessage(QuestionStatisticsUpdateEditQuestionMessage msg)
        {
            // Responses are rescored against the edited question before it becomes current, so
            // every update below uses the new scores.
            msg.updatedQuestion.CorrectResponses();
            _currentQuestion = msg.updatedQuestion;

            TitleDescription = _currentQuestion.getQuestionDefinition().Stem;
            TypeDescription = _currentQuestion.QuestionTypeDescription();
            ValueDescription = _currentQuestion.getQuestionDefinition().Value.ToString();

            // Other views are told about the changed question before this view redraws.
            MessageRouter.HandleMessage(new UpdateInfoAndCorrectQuestions(_currentQuestion));
            QuestionStatisticsUpdated();
            UpdateRighAnswerPanel();
        }

        /// <summary>
        /// Corrects the question.
        /// </summary>
        public void CorrectAnswerIdSelected(string selectedAnswerId)
        {
            /* The feedback system for the Multiple Choice 10, loops. It wasn't coded to detect the three.
             * This felt hacky, but the only way was to replace the 0 in the case the system expects as a real answer 10
             * This then needs to be ignored, when a question is true false, or answers have letters. */
            if (_showRightAnswer)
            {
                // For numeric multiple choice with ten answers, zeros are removed from any id
                // except "10", e.g. "03" becomes "3".
                if (_currentQuestion != null
                    && _currentQuestion.getQuestionDefinition().QuestionType == QuestionType.MultipleChoice
                    && !_currentQuestion.getQuestionDefinition().UseLetters
                    && _currentQuestion.getQuestionDefinition().Answers.Count == 10
                    && selectedAnswerId != "10")
                {
                    selectedAnswerId = selectedAnswerId.Replace("0", string.Empty).Trim();
                }
                _currentQuestion.ModifyQuesitonAnswers(selectedAnswerId);
                // The answers are changed first and responses rescored after, so scores follow the
                // new correct answer.
                _currentQuestion.CorrectResponses();
                MessageRouter.HandleMessage(new UpdateInfoAndCorrectQuestions(_currentQuestion));
            }
            else
            {
                _showRightAnswer = true;
                RaisePropertyChanged("ShowRightAnswer");
            }
            QuestionStatisticsUpdated();
            UpdateRighAnswerPanel();
        }

        /// <summary>
        /// Corrects the answer selected
        /// </summary>
        /// <param name="answerChartSelected">The answer chart selected.</param>
        public void CorrectAnswerSelected(string answerChartSelected)
        {
            // The chart sends "undefined" when no element was hit; that is ignored.
            if (answerChartSelected == "undefined") return;
            _answerChartSelectedView = JsonConvert.DeserializeObject<AnswerChartSelected>(answerChartSelected);
            // Only the first category value of the selection is used.
            CorrectAnswerIdSelected(_answerChartSelectedView.category.@in[0]);
        }

        /// <summary>
        /// The right answer text
        /// </summary>
        private string _rightAnswerTextAnswer;

        /// <summary>
        /// Gets or sets the right answer text answer.
        /// </summary>
        /// <value>The right answer text answer.</value>
        public string RightAnswerTextAnswer
        {
            get
            {
                return _rightAnswerTextAnswer;
            }
            set
            {
                SetProperty(ref _rightAnswerTextAnswer, value);
            }
        }

        /// <summary>
        /// Corrects the answer selected histogram.
        /// </summary>
        /// <param name="answerChartSelected">The answer chart selected.</param>
        public void CorrectAnswerSelectedHistogram(string answerChartSelected)
        {
            // As with single choice, the first click only shows the right answer.
            if (_showRightAnswer)
            {
                int comparer = 0;
                // The current correct answers are taken as one string with commas removed, e.g.
                // "A,C" becomes "AC"; numeric ten-answer questions use the histogram label form.
                if (!_currentQuestion.getQuestionDefinition().UseLetters && _currentQuestion.getQuestionDefinition().Answers.Count == 10)
                {
                    _histogramCharSelected = _currentQuestion.getQuestionDefinition().GetCorrectAnserwsLabelForHistogram().Replace(",", string.Empty);
                }
                else
                    _histogramCharSelected = _currentQuestion.getQuestionDefinition().GetCorrectAnserwsLabel().Replace(",", string.Empty);


                _answerChartSelectedView = JsonConvert.DeserializeObject<AnswerChartSelected>(answerChartSelected);
                if (_answerChartSelectedView == null)
                {
                    return;
                }
                // A value not yet in the string is added, which selects it; a value already there
                // is removed, which unselects it.
                if (_answerChartSelectedView != null && !_histogramCharSelected.Contains(_answerChartSelectedView.category.@in[0]))
                {
                    _histogramCharSelected = _histogramCharSelected + _answerChartSelectedView.category.@in[0];
                }
                else
                {
                    if (!_currentQuestion.getQuestionDefinition().UseLetters && _currentQuestion.getQuestionDefinition().Answers.Count == 10)
                    {
                        // In numeric ten-answer questions two characters are removed for a value;
                        // otherwise one.
                        comparer = 2;
                    }
                    else
                    {
                        comparer = 1;
                    }
                    // "10" is removed from its last place, then every remaining zero is dropped.
                    if (_answerChartSelectedView.category.@in[0] == "10")
                    {
                        _histogramCharSelected = _histogramCharSelected.Remove(_histogramCharSelected.LastIndexOf(_answerChartSelectedView.category.@in[0]), comparer);
                        _histogramCharSelected = _histogramCharSelected.Replace("0", string.Empty);
                    }
                    else
                    {
                        _histogramCharSelected = _histogramCharSelected.Remove(_histogramCharSelected.IndexOf(_answerChartSelectedView.category.@in[0]), comparer);
                    }
                }
                // The string is put in a fixed order before it is stored, so the same selection
                // always gives the same answer string.
                _histogramCharSelected = OrderHistogramResponse(_histogramCharSelected);
                _currentQuestion.ModifyQuesitonAnswers(_histogramCharSelected);
                _currentQuestion.CorrectResponses();
                MessageRouter.HandleMessage(new UpdateInfoAndCorrectQuestions(_currentQuestion));
            }
            else
            {
                _showRightAnswer = true;
                RaisePropertyChanged("ShowRightAnswer");
            }
            QuestionStatisticsUpdated();
            UpdateRighAnswerPanel();
        }

        /// <summary>
        /// The histogram character selected
        /// </summary>
		private string _histogramCharSelected = string.Empty;

        /// <summary>
        /// Orders the histogram response.
        /// </summary>
        /// <param name="CharsSelected">The chars selected.</param>
        /// <returns>String of CharsSelected ordered.</returns>
        public string OrderHistogramResponse(string CharsSelected)
        {
            // For numeric answers "1" and "10" are pulled out before sorting and put back after,
            // so sorting single characters does not split them; e.g. "3510" gives "35" sorted,
            // then "3510".
            bool TenFlag = false;
            bool IsOneFlag = false;
            if (!_currentQuestion.getQuestionDefinition().UseLetters)
            {
                // A leading "01" in a string longer than two is taken to mean answer 1; e.g.
                // "0135" becomes "35", then "135".
                if (CharsSelected.Length > 2)
                {
                    Char x = CharsSelected[0];
                    if (x.ToString() == "0")
                    {
                        Char y = CharsSelected[1];
                        if (y.ToString() == "1")
                        {
                            CharsSelected = CharsSelected.Replace("01", string.Empty);
                            IsOneFlag = true;
                        }
                    }
                }
                if (CharsSelected.Contains("10"))
                {
                    CharsSelected = CharsSelected.Replace("10", string.Empty);
                    TenFlag = true;
                }
                // Any zero left after that is dropped.
                CharsSelected = CharsSelected.Replace("0", string.Empty);
            }

            string CorrectAnswer = string.Empty;
            Char[] a = new Char[CharsSelected.Length];
            for (int i = 0; i < CharsSelected.Length; i++)
            {
                a[i] = CharsSelected[i];
                int parsedCharNum = 0;
                // In letter mode a digit is turned into its letter before sorting, e.g. "2A"
                // becomes "BA" and sorts to "AB".
                if (_currentQuestion.getQuestionDefinition().UseLetters)
                {
                    if (int.TryParse(CharsSelected[i].ToString(), out parsedCharNum))
                    {
                        a[i] = UpdateCorrectAnswer(parsedCharNum);
                    }
                }
            }
            Array.Sort(a);
            CorrectAnswer = new string(a);

            // "10" goes after the sorted characters and "1" before them.
            if (TenFlag)
            {
                CorrectAnswer += "10";
            }
            if (IsOneFlag)
            {
                CorrectAnswer = "1" + CorrectAnswer;
            }
            return CorrectAnswer;
        }

        /// <summary>
        /// Translate from numeric char to String Char
        /// </summary>
        /// <param name="nume">The nume.</param>
        /// <returns>String Char of the parameter</returns>
        public char UpdateCorrectAnswer(int nume)
        {
            // Maps 1 to 10 onto A to J; any other number gives a space.
            char Chare = ' ';
            switch (nume)
            {
                case 1:
                    Chare = 'A';
                    break;
                case 2:
                    Chare = 'B';
                    break;
                case 3:
                    Chare = 'C';
                    break;
                case 4:
                    Chare = 'D';
                    break;
                case 5:
                    Chare = 'E';
                    break;
                case 6:
                    Chare = 'F';
                    break;
                case 7:
                    Chare = 'G';
                    break;
                case 8:
                    Chare = 'H';
                    break;
                case 9:
                    Chare = 'I';
                    break;
                case 10:
                    Chare = 'J';
                    break;
            }
            return Chare;
        }

        /// <summary>
        /// Corrects the answer selected short text.
        /// </summary>
        /// <param name="answerChartSelected">The answer chart selected.</param>
		public void CorrectAnswerSelectedShortText(string answerChartSelected)
        {
            // Short text answers are stored as given, with no reordering; the first click only
            // shows the right answer.
            if (_showRightAnswer)
            {
                _currentQuestion.ModifyQuesitonAnswers(answerChartSelected);
                _currentQuestion.CorrectResponses();
                MessageRouter.HandleMessage(new UpdateInfoAndCorrectQuestions(_currentQuestion));
            }
            else
            {
                _showRightAnswer = true;
                RaisePropertyChanged("ShowRightAnswer");
            }
            QuestionStatisticsUpdated();
            UpdateRighAnswerPanel();
        }

        /// <summary>
        /// Gets the answer distribution stats text.
        /// </summary>
        /// <value>The answer distribution stats text.</value>
        public string AnswerDistributionStatsText
        {
            get { return _currentStats.AnswerDistributionText; }
        }

        /// <summary>
        /// Shows the correct graph options depending on the current question type.
        /// </summary>
        public void ShowCorrectGraphOptions(QuestionType type)
        {
            CurrentQuestionType = type.ToString();
        }

        /// <summary>
        /// update statistics of the current question
        /// </summary>
		private void QuestionStatisticsUpdated()
        {
            UpdateQuestionStatistics(_currentQuestion);
        }

        /// <summary>
        /// Handles the question statistics updated.
        /// </summary>
        /// <param name="msg">The message.</param>
        public void HandleQuestionStatisticsUpdated(QuestionStatisticsUpdatedMessage msg)
        {
            // In Test mode only updates for the question on screen are taken; other modes take
            // updates for any question.
            if (_currentQuestion != null &&
                 _currentMode == ResultsMode.Test && msg.question.getQuestionDefinition().InternalId != _currentQuestion.getQuestionDefinition().InternalId)
                 return;
            
            UpdateQuestionStatistics(msg.question);
            // Set after the update, so the first vote still redraws without animation and later
            // ones animate.
            _hasVotes = true;
        }

        /// <summary>
        /// Updates the question statistics.
        /// </summary>
        public void UpdateQuestionStatistics(FlowQuestion q)
        {
            var iso = LocalizationUtils.fromAmbiguougToDisambiguated[FlowBaseConfig.IsoLenguage];
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(iso);
            Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(iso);
            // For a question other than the current one the statistics are stored only when no
            // question is displayed, and nothing is redrawn.
            if (_currentQuestion != q)
            {
                if (_currentQuestion == null)
                {
                    _currentStats = q.getQuestionStatistics(ShowRightAnswer);
                }
            }
            else if (_currentQuestion != null)
            {
                _currentStats = _currentQuestion.getQuestionStatistics(ShowRightAnswer);
                // Animation plays only once a vote has been received.
                UpdateStatistics(!_hasVotes);
            }
        }

        /// <summary>
        /// funtion called when the charts views end resizing and only updates the current chart
        /// </summary>
        public void EndResizeCallback()
        {
            // After a resize the current chart is always redrawn without animation.
            UpdateStatistics(true);
            if (CurrentSection == "Preview")
            {
                // Preview is rebuilt after a resize only in Session and TestEnded modes.
                if (CurrentMode == "Session" || CurrentMode == "TestEnded")
                {
                    ClickShowQuesionPreview();
                }
            }
        }

        /// <summary>
        /// Update the statictics for the session.
        /// </summary>
        /// <param name="reset">If true it doesnt execute the animations.</param>
        public void UpdateStatistics(bool reset)
        {
            // With no question nothing is redrawn, not even the no-data flags.
            if (_currentQuestion == null) return;

            ShowWaintForStatistics();
            switch (_currentSection)
            {
                case Section.Bars:
                    RaisePropertyChanged("AnswerDistributionStats");
                    RaisePropertyChanged("AnswerIsCorrect");

                    // Charts for numeric answers or answers without letters are always redrawn
                    // without animation.
                    if (!_currentQuestion.getQuestionDefinition().UseLetters || _currentQuestion.getQuestionDefinition().QuestionType == QuestionType.Numeric) reset = true;
                    UpdateBarsStatistics(reset);
                    break;
                case Section.Pie:
                    RaisePropertyChanged("AnswerDistributionStats");
                    RaisePropertyChanged("AnswerIsCorrect");
                    //When user chose MultipleChoice 10 Chart question with letters on and then the number, no animation is needed.
                    if (!_currentQuestion.getQuestionDefinition().UseLetters
                        && _currentQuestion.getQuestionDefinition().QuestionType == QuestionType.MultipleChoice
                        && _currentQuestion.getQuestionDefinition().Answers != null
                        && _currentQuestion.getQuestionDefinition().Answers.Count == 10)
                        reset = true;
                    UpdatePieStatistics(reset);
                    break;
                case Section.Histogram:
                    RaisePropertyChanged("AnswerDistributionStatsHist");
                    RaisePropertyChanged("AnswerIsCorrectHistogram");
                    if (!_currentQuestion.getQuestionDefinition().UseLetters || _currentQuestion.getQuestionDefinition().QuestionType == QuestionType.Numeric) reset = true;
                    UpdateHistogramStatistics(reset);
                    break;
                case Section.Participants:
                    QuestionStatisticsParticipantsViewModel.SetQuestion(_currentQuestion);
                    // Constructed_Response questions always show the right answer in the
                    // participants list.
                    QuestionStatisticsParticipantsViewModel.SetShowRightAnswer(_currentQuestion.Question.QuestionType == QuestionType.ConstructedResponse || _showRightAnswer);
                    QuestionStatisticsParticipantsViewModel.UpdateParticipants();
                    break;
                case Section.ResponseOverTime:
                    RaisePropertyChanged("AnswerDistributionStatsTime");
                    RaisePropertyChanged("ResponseIsCorrectTime");
                    UpdateReportQuestionOverTime(reset);
                    break;
                case Section.Cloud:
                    RaisePropertyChanged("AnswerDistributionStatsText");
                    // The word cloud is always rebuilt without animation.
                    UpdateReportWordCloud(true);
                    break;
                case Section.Preview:
                    UpdatePreviewQuestion();
                    break;
            }
        }

        /// <summary>
        /// functio the handle the show or no of the No information for true false and word cloud questions questions
        /// depending on availability of data for the chart
        /// </summary>
        private void ShowWaintForStatistics()
        {
            // The true/false no-data text is shown whenever a question is set, unless the check
            // below finds data.
            if (_currentQuestion != null)
            {
                NoDatosTf = true;
                SiDatosTf = false;
            }
            // Data counts as present when any over-time response exists or the right answer is
            // shown.
            if ((_currentStats != null && _currentStats.AnswerOverTimeDistribution != null && _currentStats.AnswerOverTimeDistribution.Count > 0)
                || (ShowRightAnswer && _currentQuestion != null && _currentQuestion.getQuestionDefinition().QuestionType != QuestionType.TrueFalse)
                || (ShowRightAnswer && _currentQuestion != null && _currentQuestion.getQuestionDefinition().QuestionType != QuestionType.MultipleChoice))
            {
                NoDatos = false;
                SiDatos = true;
                NoDatosTf = false;
                SiDatosTf = true;
            }
            else
            {
                NoDatos = true;
                SiDatos = false;
            }
        }

        /// <summary>
        /// Updates the bars statistics.
        /// </summary>
        /// <param name="reset">If true it doesnt execute the animations.</param>
        private void UpdateBarsStatistics(bool reset)
        {
            ExecuteScriptFunction("updateReportBars",reset);
        }

        /// <summary>
        /// Updates the pie statistics.
        /// </summary>
        /// <param name="reset">If true it doesnt execute the animations.</param>
        private void UpdatePieStatistics(bool reset)
        {
            ExecuteScriptFunction("updateReportPie", reset);
        }

        /// <summary>
        /// Updates the histogram statistics.
        /// </summary>
        /// <param name="reset">If true it doesnt execute the animations.</param>
        private void UpdateHistogramStatistics(bool reset)
        {
            ExecuteScriptFunction("updateReportHistogram", reset);
        }

        /// <summary>
        /// Updates the report question over time.
        /// </summary>
        /// <param name="reset">If true it doesnt execute the animations.</param>
        private void UpdateReportQuestionOverTime(bool reset)
        {
            ExecuteScriptFunction("updateReportQuestionOverTime", reset);
        }

        /// <summary>
        /// Updates the report word cloud.
        /// </summary>
        /// <param name="reset">If true it doesnt execute the animations.</param>
        private void UpdateReportWordCloud(bool reset)
        {
            ExecuteScriptFunction("updateReportWordCloud", true); // I preffer to always reset the cloud tag.
        }

        /// <summary>
        /// Updates the content.
        /// </summary>
        private void UpdatePreviewQuestion()
        {
            if (_currentQuestion == null)
            {
                return;
            }
            _contentViewModel.SetValues(_currentQuestion.getQuestionDefinition());
            RaisePropertyChanged("ContentViewModel");
        }
        #endregion

        /// <summary>
        /// calculates the info for the dragable element if the session sharing bar is being used
        /// </summary>
        /// <returns></returns>
		public string GetDragText()
        {
            if (_currentQuestion == null)
                return string.Empty;
            //total of results
            var dragText = string.Empty;

            //number answers
            var numAnswers = _currentQuestion.StudentResponses.Count;
            //% answers
            var participantsCount = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.Participants.Count;
            // Integer percentage, rounded down: 7 answers out of 9 participants gives 77; with no
            // participants it is 0 instead of a division by zero.
            var percentAnswers = participantsCount == 0 ? 0 : ((100 * numAnswers) / participantsCount);

            switch (_currentSection)
            {

                case Section.Bars:
                case Section.Pie:
                case Section.ResponseOverTime:
                case Section.Cloud:
                    // One line per answer after the total, as "key value", e.g. "B 4".
                    dragText += FlowViewModel.rm.GetString("qs_vm_drag_total_responses");
                    dragText += numAnswers;
                    dragText = dragText + " (" + percentAnswers + "%)\n";
                    foreach (KeyValuePair<string, double> stat in this.AnswerDistributionStats)
                    {
                        dragText += stat.Key + " ";
                        dragText += stat.Value + "\n";
                    }
                    break;
                case Section.Histogram:
                    dragText += FlowViewModel.rm.GetString("qs_vm_drag_total_responses");
                    dragText += numAnswers;
                    dragText = dragText + " (" + percentAnswers + "%)\n";
                    // Histogram lines also give each bar's share of the bar total with one decimal
                    // and a dot, e.g. 3 of 8 gives "37.5".
                    var total = AnswerDistributionStatsHist.Sum(stat => (int)stat.Value);
                    foreach (KeyValuePair<string, double> stat in this.AnswerDistributionStatsHist)
                    {
                        dragText += stat.Key + " ";
                        dragText += stat.Value + " ";
                        dragText += " (" + (100.0 * stat.Value / total).ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + "%)\n";
                    }
                    break;
                case Section.Participants:
                    dragText += FlowViewModel.rm.GetString("qs_part_student_id") + " ";
                    dragText += FlowViewModel.rm.GetString("qs_part_first_name") + " ";
                    dragText += FlowViewModel.rm.GetString("qs_part_last_name") + " ";
                    dragText += FlowViewModel.rm.GetString("qs_part_vpad_deviceid") + " ";
                    dragText += FlowViewModel.rm.GetString("qs_part_t_Answer") + " ";
                    dragText += FlowViewModel.rm.GetString("qs_part_t_score") + "\n";
                    foreach (var student in QuestionStatisticsParticipantsViewModel.GetParticipants())
                    {
                        dragText += student.StudentId + " ";
                        dragText += student.FirstName + " ";
                        dragText += student.LastName + " ";
                        dragText += student.DeviceId + " ";
                        // Drawn answers are shown as "---" since they have no text form.
                        if (_currentQuestion.getQuestionDefinition().QuestionType == QuestionType.ConstructedResponse)
                        {
                            dragText += "---";
                        }
                        else
                        {
                            dragText += student.Response + " ";
                        }
                        dragText += student.ValueStats + "\n";
                    }
                    break;
            }
            return dragText;
        }
    }
}
