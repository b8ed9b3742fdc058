/*
 * Drives a question statistics window. It listens on the message router for window events. On an
 * Open event it subscribes to question progress messages, loads the session controller's current
 * question into the child statistics view model, and picks a voting or question-ended results mode
 * from the session status. For constructed-response questions, that mode setup waits until
 * BackgroundImageSelectedQuestionLoaded is called. Teacher actions (send to vpads, ask again,
 * discard) share one pop-up whose accept and cancel callbacks are reassigned per action.
 * Constructed responses are shown in three script-driven steps: ClickShowConstructedViewer, then
 * BackgroundImageLoaded, then PopupConstructedInitFinished.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Utility;
using garviNo.Flow;
using garviNo.Flow.Messages;
using garviNo.Flow.Services;
using garviNo.FlowUtils;
using garviNo.FlowUtils.messages;
using garviNo.FlowUtils.Services;
using FlowDomain;
using Newtonsoft.Json;

namespace garviNo.Flow.ViewModels
{
    /// <summary>
    /// Main Viewmodel for the Question Statistics Window
    /// </summary>
    public class QuestionStatisticsMainViewModel : FlowViewModel
    {
        /// <summary>
        /// Question that the edit, teacher comment and close actions work on. It is refreshed from
        /// the session controller on open and on send-to-all-devices, replaced by the ended
        /// question on QuestionEndMessage, and replaced by SelectQuestion or ClickEditQuestion.
        /// </summary>
        FlowQuestion _currentQuestion;
        #region Properties

        private QuestionStatisticsViewModel _questionStatisticsViewModel;
        public QuestionStatisticsViewModel QuestionStatisticsViewModel
        {
            get
            {
                return _questionStatisticsViewModel;
            }
            set
            {
                SetProperty(ref _questionStatisticsViewModel, value, () => QuestionStatisticsViewModel);
            }
        }

        /// <summary>
        /// Within this class it is set true only by HandleQuestionEndProcessMessage and false when
        /// a question is sent to all devices, so the correct-answer option follows the question's
        /// end.
        /// </summary>
        private bool _showCorrectTeacherOption;

        public bool ShowCorrectTeacherOption
        {
            get
            {
                return _showCorrectTeacherOption;
            }
            set
            {
                SetProperty(ref _showCorrectTeacherOption, value, () => ShowCorrectTeacherOption);
            }
        }

        /// <summary>
        /// Gets the question statistics title.
        /// </summary>
        /// <value>
        /// The question statistics title.
        /// </value>
        private string _questionStatisticsTitle;

        public string QuestionStatisticsTitle
        {
            get
            {
                return _questionStatisticsTitle;
            }
            set
            {
                SetProperty(ref _questionStatisticsTitle, value, () => QuestionStatisticsTitle);
            }
        }

        /// <summary>
        /// False while a question is being opened or answered; true once QuestionEndProcessMessage
        /// has been handled.
        /// </summary>
        private bool _isSessionStadistics;

        public bool IsSessionStadistics
        {
            get
            {
                return _isSessionStadistics;
            }
            set
            {
                SetProperty(ref _isSessionStadistics, value, () => IsSessionStadistics);
            }
        }

        private bool _maximize;

        /// <summary>
        /// Toggled by Restore and carried in the Restore window message as its Maximize flag.
        /// </summary>
        public bool Maximize
        {
            get
            {
                return _maximize;
            }
            set
            {
                SetProperty(ref _maximize, value, () => Maximize);
            }
        }

        private bool _pinEnable;

        /// <summary>
        /// Toggled by SetPin and carried in the Pin window message.
        /// </summary>
        public bool PinEnable
        {
            get
            {
                return _pinEnable;
            }
            set
            {
                SetProperty(ref _pinEnable, value, () => PinEnable);
            }
        }

        private PopUpViewModel _popUpViewModel;
        public PopUpViewModel PopUpViewModel
        {
            get
            {
                return _popUpViewModel;
            }
            set
            {
                SetProperty(ref _popUpViewModel, value, () => PopUpViewModel);
            }
        }        
        #endregion

        /// <summary>
        /// Only the window event handler is registered here; the four question progress handlers
        /// are added later by EnableHandlers when the window opens. The child view models are
        /// created before any message can arrive, so handlers can use them directly.
        /// </summary>
        public QuestionStatisticsMainViewModel()
        {
            messageRouter.AddHandler<EventWindowsQuestionStatisticsMessage>(
                HandleEventWindowsQuestionStatisticsMessage);

            QuestionStatisticsViewModel = new QuestionStatisticsViewModel(ResultsMode.Voting);
            PopUpViewModel = new PopUpViewModel();
            PopUpConstructedViewModel = new PopUpConstructedViewModel();
            TeacherCommentViewModel = new TeacherCommentViewModel();

            // May hold null when no question is current yet; Close and ClickShowTeacherComment
            // check for null before using it.
            _currentQuestion = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentQuestion;

            IsSessionStadistics = false;
            // Fills the localized button and title strings so they are set before the view first
            // binds.
            ChangeStringsLocalization();
        }

        /// <summary>
        /// Enables the handlers.
        /// </summary>
        private void EnableHandlers()
        {
            // Visible doubles as the subscription flag: returning early on a repeated Open keeps
            // the four handlers from being added a second time while the window is already
            // showing.
            if (this.Visible) return;

            messageRouter.AddHandler<ProgressSendingResponsesToVpadMessage>(
                HandleProgressSendingResponsesToVpadMessage);

            messageRouter.AddHandler<QuestionSendAllDevicesMessage>(
                HandleQuestionSendAllDevicesMessage);

            messageRouter.AddHandler<QuestionEndMessage>(
                HandleQuestionEndMessage);

            messageRouter.AddHandler<QuestionEndProcessMessage>(
                HandleQuestionEndProcessMessage);

            this.Visible = true;
        }

        /// <summary>
        /// Has no guard of its own; clearing Visible lets the next Open subscribe again.
        /// </summary>
        private void DisableHandlers()
        {
            messageRouter.RemoveHandler<ProgressSendingResponsesToVpadMessage>(
                HandleProgressSendingResponsesToVpadMessage);

            messageRouter.RemoveHandler<QuestionSendAllDevicesMessage>(
                HandleQuestionSendAllDevicesMessage);

            messageRouter.RemoveHandler<QuestionEndMessage>(
                HandleQuestionEndMessage);

            messageRouter.RemoveHandler<QuestionEndProcessMessage>(
                HandleQuestionEndProcessMessage);

            this.Visible = false;
        }

        /// <summary>
        /// Handles the progress of sending responses to the vpads.
        /// </summary>
        private void HandleProgressSendingResponsesToVpadMessage(ProgressSendingResponsesToVpadMessage msg)
        {
            // Num is a string percentage, so "42" shows as "42%" and the pop-up stays open.
            PopUpViewModel.ProgressBar = msg.Num + "%";
            RaisePropertyChanged("ProgressBar");

            // Only a Num that compares equal to "100" closes the pop-up and the alert overlay; any
            // other value returns with the progress shown.
            if (msg.Num.CompareTo("100") != 0)
            {
                return;
            }
            PopUpViewModel.Show = false;
            ShowAlert = false;
        }

        private void HandleQuestionSendAllDevicesMessage(QuestionSendAllDevicesMessage msg)
        {
            // A fresh send starts a new question, so the current question is reloaded, the
            // correct-answer panels are hidden and the statistics are redrawn with the true flag.
            _currentQuestion = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentQuestion;
            ShowCorrectTeacherOption = false;
            QuestionStatisticsViewModel.ShowRightAnswerPanel = false;
            QuestionStatisticsViewModel.UpdateStatistics(true);
        }

        private void HandleQuestionEndMessage(QuestionEndMessage msg)
        {
            // Keeps the question carried by the end message, which may differ from the
            // controller's current question.
            _currentQuestion = msg.question;
        }

        private void HandleQuestionEndProcessMessage(QuestionEndProcessMessage msg)
        {
            // After the end process the window switches to its ended state: the correct-answer
            // option is offered, constructed selections are cleared and the child stops handling
            // its messages.
            IsSessionStadistics = true;
            ShowCorrectTeacherOption = true;
            QuestionStatisticsViewModel.QuestionStatisticsConstructedViewModel.UnselectAll();
            QuestionStatisticsViewModel.DisableHandlers();
        }
        /// <summary>
        /// Handles the event windows question statistics message.
        /// </summary>
        /// <param name="msg">The MSG.</param>
        private void HandleEventWindowsQuestionStatisticsMessage(EventWindowsQuestionStatisticsMessage msg)
        {
            // Only Open and End do any work here; the other listed events are accepted and
            // ignored, and any value not listed throws ArgumentOutOfRangeException.
            switch (msg.Event)
            {
                case EventWindows.Open:
                    StartOpenQuestionStatistics();

                    break;
                case EventWindows.Close:


                    break;
                case EventWindows.Pin:

                    break;
                case EventWindows.Restore:

                    break;
                case EventWindows.Export:

                    break;
                case EventWindows.End:
                    // Unsubscribes this view model and the child, so no progress messages reach
                    // the window until it is opened again.
                    DisableHandlers();
                    QuestionStatisticsViewModel.DisableHandlers();

                    break;

                case EventWindows.Settings:

                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Starts opening the question statistics.
        /// </summary>
        private void StartOpenQuestionStatistics()
        {
            // Subscribing first means progress messages sent while the question is loaded are
            // already handled.
            EnableHandlers();

            // Resets the per-opening state: not yet in ended mode, constructed pop-up hidden and
            // teacher comment panel closed.
            IsSessionStadistics = false;
            PopUpConstructedViewModel.Show = false;
            TeacherCommentViewModel.Selected = false;

            _currentQuestion = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentQuestion;
                
            // The child gets the question before the type check, so constructed questions are
            // loaded even though their mode setup is deferred.
            QuestionStatisticsViewModel.SetQuestion(_currentQuestion);
            // Constructed-response questions stop here; ContinueOpenQuestionStatistics runs later
            // through BackgroundImageSelectedQuestionLoaded.
            if (_currentQuestion.getQuestionDefinition().QuestionType == QuestionType.ConstructedResponse)
            {
                return;
            }

            ContinueOpenQuestionStatistics();
        }

        public void ContinueOpenQuestionStatistics()
        {
            // PartialSession and Voting both show live voting results; any other status, such as a
            // finished session, shows question-ended results.
            switch (ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.Status)
            {
                case FlowSessionStatus.PartialSession:
                    QuestionStatisticsViewModel.SetResultsMode(ResultsMode.Voting);
                    break;
                case FlowSessionStatus.Voting:
                    QuestionStatisticsViewModel.SetResultsMode(ResultsMode.Voting);
                    break;
                default:
                    QuestionStatisticsViewModel.SetResultsMode(ResultsMode.QuestionEnded);
                    break;
            }

            // Disabling and then enabling again leaves the child with a single set of
            // subscriptions even when opening runs repeatedly. The QuestionStartMessage handler is
            // removed explicitly between the two calls.
            QuestionStatisticsViewModel.DisableHandlers();
            QuestionStatisticsViewModel.MessageRouter.RemoveHandler<QuestionStartMessage>(QuestionStatisticsViewModel.HandleQuestionStartMessage);
            QuestionStatisticsViewModel.EnableHandlers();
        }

        /// <summary>
        /// Completes the open sequence for constructed-response questions once the selected
        /// question's background has loaded.
        /// </summary>
        public void BackgroundImageSelectedQuestionLoaded()
        {
            ContinueOpenQuestionStatistics();
        }
        #region Advice teacher

        /// <summary>
        /// Localized button labels for the teacher actions, filled by ChangeStringsLocalization.
        /// </summary>
        private string _textSendToVpads;
        public string TextSendToVpads
        {
            get
            {
                return _textSendToVpads;
            }
            set
            {
                SetProperty(ref _textSendToVpads, value, () => TextSendToVpads);
            }
        }

        private string _editQuestionText;
        public string EditQuestionText
        {
            get
            {
                return _editQuestionText;
            }
            set
            {
                SetProperty(ref _editQuestionText, value, () => EditQuestionText);
            }
        }

        private string _askQuestionAgainText;
        public string AskQuestionAgainText
        {
            get
            {
                return _askQuestionAgainText;
            }
            set
            {
                SetProperty(ref _askQuestionAgainText, value, () => AskQuestionAgainText);
            }
        }

        private string _discardQuestionText;
        public string DiscardQuestionText
        {
            get
            {
                return _discardQuestionText;
            }
            set
            {
                SetProperty(ref _discardQuestionText, value, () => DiscardQuestionText);
            }
        }

        /// <summary>
        /// Mirrors the pop-up's visibility. Every action that shows or hides the pop-up sets it
        /// alongside.
        /// </summary>
        private bool _showAlert;

        public bool ShowAlert
        {
            get
            {
                return _showAlert;
            }
            set
            {
                SetProperty(ref _showAlert, value, () => ShowAlert);
            }
        }

        /// <summary>
        /// Prepares the shared pop-up as message type 5 with the progress bar hidden at "0%" and
        /// the average option checked by default. Accept leads to ClickSendToVpads and cancel to
        /// ExistViewSentToVpad.
        /// </summary>
        public void SendToVpads()
        {
            PopUpViewModel.MessageType = 5;
            PopUpViewModel.IsProgressBarVisible = false;
            PopUpViewModel.ProgressBar = "0%";
            PopUpViewModel.ClickAcceptButtonCallback = ClickSendToVpads;
            PopUpViewModel.ClickCancelButtonCallback = ExistViewSentToVpad;
            PopUpViewModel.CheckAvg = true;
            PopUpViewModel.CheckDet = false;
            PopUpViewModel.Show = true;
            ShowAlert = true;
        }

        public void ClickSendToVpads()
        {
            // The pop-up stays open after this; HandleProgressSendingResponsesToVpadMessage closes
            // it when progress reaches "100".
            PopUpViewModel.IsProgressBarVisible = true;
            // The average flag comes from the pop-up checkbox as the teacher left it.
            messageRouter.HandleMessage(new SendingResponsesToVpadMessage { cSendAverage = PopUpViewModel.CheckAvg});
        }

        //Exit the view without sending results to vpads
        public void ExistViewSentToVpad()
        {
            PopUpViewModel.Show = false;
            ShowAlert = false;
        }

        public void StartTextDragOperation()
        {
            // The child builds the text, and the platform host starts the drag with it.
            string textToDrag = QuestionStatisticsViewModel.GetDragText();
            ApplicationContainer.Instance.ResolveConcrete<IPlatformHost>().BeginDrag(textToDrag);
        }

        /// <summary>
        /// Expects "left,top,width,height". For example, "10,20,300,150" starts a drag of
        /// Rectangle(10, 20, 300, 150). A null argument returns silently; a wrong part count or a
        /// part that int.Parse rejects is logged and no drag starts.
        /// </summary>
        public void StartGraphDragOperation(string boundaries)
        {
            if (boundaries == null) return;

            string[] parts = boundaries.Split(',');
            if (parts.Length != 4)
            {
                log.Debug("StartGraphDragOperation: " + boundaries + "-> wrong values");
                return;
            }
            int left, top, width, height;
            try
            {
                left = int.Parse(parts[0]);
                top = int.Parse(parts[1]);
                width = int.Parse(parts[2]);
                height = int.Parse(parts[3]);
            }
            catch (Exception)
            {
                log.Debug("StartGraphDragOperation: " + boundaries + "-> wrong values");
                return;
            }
            log.Debug("StartGraphDragOperation: " + boundaries + "-> " + left + ", " + top + ", " + width + ", " + height);

            ApplicationContainer.Instance.ResolveConcrete<IPlatformHost>().BeginDrag(new Rectangle(left, top, width, height));
        } 

        public void ClickEditQuestion()
        {
            // While voting, the edited question is the controller's current one; in any other
            // status it is the session's last question.
            if (ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.Status == FlowSessionStatus.Voting)
            {
                _currentQuestion = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentQuestion;
            }
            else
            {
                _currentQuestion = (FlowQuestion)ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.GetLastQuestion();
            }

            // Opens the edit window for that question's InternalId, flagged as not coming from
            // session management.
            messageRouter.HandleMessage(new EventWindowsEditQuestionMessage
            {
                InternalId = _currentQuestion.getQuestionDefinition().InternalId,
                Event = EventWindows.Open,
                IsSessionManagement = false
            });
        }

        public void ClickAskQuestionAgain()
        {
            AdviceToAskAgainQuestionMessage();
        }

        /// <summary>
        /// Shows a type 3 confirmation with localized text; accept runs AskQuestionAgain and cancel
        /// runs BackToMenu.
        /// </summary>
        public void AdviceToAskAgainQuestionMessage()
        {
            PopUpViewModel.MessageType = 3;
            PopUpViewModel.ContentMessage = rm.GetString("qa_main_ask_again");
            PopUpViewModel.HeaderText = rm.GetString("qa_main_ask_again_title");
            PopUpViewModel.ClickAcceptButtonCallback = AskQuestionAgain;
            PopUpViewModel.ClickCancelButtonCallback = BackToMenu;
            PopUpViewModel.Show = true;
            ShowAlert = true;
        }

        public void AskQuestionAgain()
        {
            // The pop-up is closed first, so it is hidden even when the early returns below leave
            // the session unchanged.
            PopUpViewModel.Show = false;
            ShowAlert = false;

            if (ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.Questions.Count <= 0) return;

            FlowQuestion lastQuestion = (FlowQuestion)ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.GetLastQuestion();
            if (lastQuestion == null) return;

            // Clears the previous answers and both stat lists on the same question object, so the
            // repeat starts with no responses.
            lastQuestion.StudentResponses = new EISet<ITeachingSessionResponse>();
            lastQuestion.AnswerHistogramStats = new List<FlowAnswerStat>();
            lastQuestion.AnswerStats = new List<FlowAnswerStat>();

            // The question is taken off the session before QuestionStartMessage is published with
            // that same object.
            ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.RemoveLastQuestion();
            messageRouter.HandleMessage(new QuestionStartMessage { question = lastQuestion });
        } 

        public void ClickDiscardQuestion()
        {
            AdviceToDiscardQuestionMessage();
        }

        /// <summary>
        /// Same confirmation pattern as AdviceToAskAgainQuestionMessage, with DiscardQuestion as
        /// the accept callback.
        /// </summary>
        public void AdviceToDiscardQuestionMessage()
        {
            PopUpViewModel.MessageType = 3;
            PopUpViewModel.ContentMessage = rm.GetString("qa_main_delete_question");
            PopUpViewModel.HeaderText = rm.GetString("qa_main_delete_question_title");
            PopUpViewModel.ClickAcceptButtonCallback = DiscardQuestion;
            PopUpViewModel.ClickCancelButtonCallback = BackToMenu;
            PopUpViewModel.Show = true;
            ShowAlert = true;
        }

        public void DiscardQuestion()
        {
            PopUpViewModel.Show = false;
            ShowAlert = false;
            // Unlike AskQuestionAgain, there is no check here that the session holds any question
            // before removal.
            ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.RemoveLastQuestion();
            // This class's own handler receives End, which unsubscribes this view model and the
            // child.
            messageRouter.HandleMessage(new EventWindowsQuestionStatisticsMessage { Event = EventWindows.End });
        }

        /// <summary>
        /// Cancel callback for both confirmations: it only hides the pop-up and the alert, and the
        /// session stays unchanged.
        /// </summary>
        public void BackToMenu()
        {
            PopUpViewModel.Show = false;
            ShowAlert = false;
        }

        public void CorrectAnswerSelected(String selectedCorrectAnswer)
        {
            QuestionStatisticsViewModel.CorrectAnswerSelected(selectedCorrectAnswer);
        }

        #endregion

        #region Teacher comment

        private TeacherCommentViewModel _teacherCommentViewModel;

        public TeacherCommentViewModel TeacherCommentViewModel
        {
            get
            {
                return _teacherCommentViewModel;
            }
            set
            {
                SetProperty(ref _teacherCommentViewModel, value, () => TeacherCommentViewModel);
            }
        }

        /// <summary>
        /// Layout values that the view passes as strings; the setters use int.Parse, which throws
        /// on non-numeric text.
        /// </summary>
        int _top;
        int _left;
        int _height;
        int _correctionBoxHeight;
        public void SetCorrectionBoxHeight(String height)
        {
            _correctionBoxHeight = int.Parse(height);
        }

        public void SetWindowHeight(String height)
        {
            _height = int.Parse(height);
        }

        public void SetTop(String top)
        {
            _top = int.Parse(top);
        }
        public void SetLeft(String left)
        {
            _left = int.Parse(left);
        }

        public void PositionTeacherComment()
        {
            // If the box would run past the window, it moves to the top. For example, top 500 plus
            // box 200 exceeds height 600, so top becomes 0; top 400 plus 200 equals 600 and is
            // kept.
            if (_top + _correctionBoxHeight > _height)
            {
                _top = 0;
            }
            // The script receives the possibly adjusted top together with the stored left.
            ExecuteScriptFunction("qsmv_positionCorrectBox", _top, _left);
        }

        public void SelectQuestion(String number)
        {
            // Every question is checked, so with duplicate numbers the last match wins. With no
            // match, _currentQuestion is left as it was. The number is parsed on each pass, so
            // non-numeric text throws as soon as the session has a question.
            foreach (ITeachingSessionQuestion element in ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.Questions)
            {
                var question = (FlowQuestion) element;
                if (question.QuestionNumber == int.Parse(number))
                {
                    _currentQuestion = question;
                }
            }
        }
       
        public void ClickShowTeacherComment(string deviceId)
        {
            // Each call toggles the panel; the second click closes it and returns before any
            // response is loaded.
            TeacherCommentViewModel.Selected = !TeacherCommentViewModel.Selected;

            if (!TeacherCommentViewModel.Selected)
            {
                return;
            }

            if (_currentQuestion == null)
            {
                // Falls back to the session's last question when nothing was opened or selected.
                _currentQuestion = (FlowQuestion)ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.GetLastQuestion();
            }

            if (_currentQuestion.getQuestionDefinition().QuestionType == QuestionType.ConstructedResponse)
            {
                 // Within this method Constructed is only set to true, never cleared.
                 TeacherCommentViewModel.Constructed = true;
            }
            // The response is looked up by device id, and its own question supplies the maximum
            // value shown as QuestionValue.
            FlowResponse response = _currentQuestion.GetResponseByDeviceId(deviceId);
            TeacherCommentViewModel.QuestionValue = ((FlowQuestion)response.TeachingSessionQuestion).getQuestionDefinition().Value;
            TeacherCommentViewModel.gradeTextNota = response.Value.ToString();
            TeacherCommentViewModel.GradeTeacher = response.TeacherValue.ToString();
            TeacherCommentViewModel.TeacherComment = response.TeacherComment;
            TeacherCommentViewModel.resp = response;
            // Saving from the comment panel goes through SaveEvaluation to the child statistics
            // view model.
            TeacherCommentViewModel.SaveEvaluationCallback = SaveEvaluation;
            TeacherCommentViewModel.StudentComment = response.Comment;
            
            // Survey questions are not graded: the panel is read-only and both grade fields show
            // "0", overriding the values set above.
            if (_currentQuestion.getQuestionDefinition().QuestionType == QuestionType.Survey)
            {
                TeacherCommentViewModel.ReadOnly = true;
                TeacherCommentViewModel.GradeTeacher = "0";
                    TeacherCommentViewModel.gradeTextNota = "0";
            }else
            {
                TeacherCommentViewModel.ReadOnly = false;
            }
            
            // Pushes all the values set above to the panel in one step.
            TeacherCommentViewModel.RefreshValues();
        }

        private void SaveEvaluation(string deviceId, string studentId)
        {
            QuestionStatisticsViewModel.SetTeacherCommentAndEvaluation(deviceId, studentId);
        }

        #endregion

        #region Responses of constructed questions

        private PopUpConstructedViewModel _popUpConstructedViewModel;

        public PopUpConstructedViewModel PopUpConstructedViewModel
        {
            get
            {
                return _popUpConstructedViewModel;
            }
            set
            {
                SetProperty(ref _popUpConstructedViewModel, value, () => PopUpConstructedViewModel);
            }
        }

        /// <summary>
        /// State carried across the three constructed-viewer steps, from ClickShowConstructedViewer
        /// through BackgroundImageLoaded to PopupConstructedInitFinished.
        /// </summary>
        private string _constructedStudentId;
        private string _constructedQuestiontId;
        private FlowResponse _constructedResponse;

        public void ClickShowConstructedViewer(string studentId)
        {
            // Uses the child's question rather than _currentQuestion, so the viewer matches the
            // statistics being shown.
            FlowQuestion question = QuestionStatisticsViewModel.GetQuestion();
            FlowResponse response = question.GetResponseByStudentId(studentId);
            // Students without a constructed answer open no viewer.
            if (response.Response == null)
            {
                return;
            }

            _constructedStudentId = studentId;
            _constructedQuestiontId = question.QuestionNumber.ToString();

            // For HTMLURL content the remote image is downloaded to a temporary file. Otherwise
            // the content is read as a local file name, turned into base64 and written to a
            // temporary file.
            string concreteFilename = question.getQuestionDefinition().QuestionExtContentType == FlowContentType.HTMLURL ?
                BaseImageUtils.UrlRemoteImageToTempImageFile(question.getQuestionDefinition().QuestionExtContent, null) :
                BaseImageUtils.Base64ToTempImageFile(BaseImageUtils.FilenameToBase64(question.getQuestionDefinition().QuestionExtContent, false), null, false);

            // Call JS method to clear picture viewer and show background. After initialization of components end, JS invokes 
            // BackgroundImageLoaded
            ExecuteScriptFunction("pucv_loadImage",
                System.Web.HttpUtility.JavaScriptStringEncode(concreteFilename),
                _constructedQuestiontId, _constructedStudentId);
        }

        public void BackgroundImageLoaded()
        {
            FlowQuestion question = QuestionStatisticsViewModel.GetQuestion();
            // The response is fetched again by the stored student id rather than reused from the
            // first step.
            _constructedResponse = question.GetResponseByStudentId(_constructedStudentId);
            if (_constructedResponse.Response == null)
            {
                return;
            }

            // Now we can tell JS to initialize all components for the popup
            ExecuteScriptFunction("pucv_init",
                _constructedStudentId,
                ((FlowParticipant)_constructedResponse.TeachingSessionStudent).Student.FirstName + " " + ((FlowParticipant)_constructedResponse.TeachingSessionStudent).Student.LastName,
                question.getQuestionDefinition().QuestionExtContent, false,
                _constructedResponse.Comment, false, _constructedResponse.Value);

            // Draw the shapes of the response and show the popup
            PopupConstructedInitFinished();
        }

        public void PopupConstructedInitFinished()
        {
            // Removes each pair of spaces, so four-space indentation disappears entirely while
            // three spaces leave one.
            string response = _constructedResponse.Response.Replace("  ", String.Empty);

            // <shapes\> -> null
            if (response.Length <= "<shapes>".Length) return;

            // The length check above guarantees at least nine characters, so this prefix of
            // "<shapes>" plus one character always exists. For example, "<shapes><line/></shapes>"
            // gives "<shapes><".
            string firstDescendent = response.Substring(0, "<shapes>".Length + 1);

            // A self-closing "<shapes/>" passes the length check but fails this test, so the
            // pop-up opens with no shapes drawn.
            if (firstDescendent.Contains("<shapes>"))
            {
                var doc = new XmlDocument();
                // With no resolver, LoadXml does not fetch external DTDs or entities referenced by
                // the response.
                doc.XmlResolver = null;
                doc.LoadXml(response);

                // Selects each element child of the root shapes element. Json.NET turns each one
                // into JSON for pucv_drawShape, one script call per shape.
                XmlNodeList elemList = doc.SelectNodes("/shapes/*");
                if (elemList != null)
                    foreach (XmlNode node in elemList)
                    {
                        ExecuteScriptFunction("pucv_drawShape", JsonConvert.SerializeXmlNode(node));
                    }
            }

            // Reached whether or not any shape was drawn; only a response of eight characters or
            // fewer leaves the pop-up closed.
            PopUpConstructedViewModel.Show = true;
        }

        #endregion

        public override void HandleChangeToTouchMode(TouchModeMessage msg)
        {
            // Adds the touchMode CSS class to the header when touch mode is on.
            IsTouchModeHeader = msg.TouchMode ? "headerAll touchMode" : "headerAll";
        }

        public override void Close()
        {
            // The null checks allow closing before any question was loaded; only
            // constructed-response questions need their selection cleared.
            if(_currentQuestion != null && _currentQuestion.getQuestionDefinition() != null && _currentQuestion.getQuestionDefinition().QuestionType == QuestionType.ConstructedResponse)
            {
                QuestionStatisticsViewModel.QuestionStatisticsConstructedViewModel.UnselectAll();
            }
            // Publishing End also runs this class's handler, which unsubscribes this view model
            // and the child.
            messageRouter.HandleMessage(new EventWindowsQuestionStatisticsMessage { Event = EventWindows.End });
        }

        public void Restore()
        {
            // The toggled value is sent in the message; this class's own handler takes no action
            // on Restore.
            Maximize = !Maximize;
            messageRouter.HandleMessage(new EventWindowsQuestionStatisticsMessage { Maximize = Maximize, Event = EventWindows.Restore });
        }

        public void SetPin()
        {
            // Toggles the pin and sends the new state with the Pin event, which this class's own
            // handler ignores.
            PinEnable = !PinEnable;
            messageRouter.HandleMessage(new EventWindowsQuestionStatisticsMessage() { Pin = PinEnable, Event = EventWindows.Pin });
        }

        public void Minimize()
        {
            // Sends the Close event, which this class's own handler ignores; handlers stay
            // subscribed until End.
            messageRouter.HandleMessage(new EventWindowsQuestionStatisticsMessage { Event = EventWindows.Close });
        }

        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization();
        }

        public sealed override void ChangeStringsLocalization(bool silentChange = false)
        {
            // Also runs from the constructor and on every language change, so all five labels
            // follow the current resource manager culture.
            QuestionStatisticsTitle = rm.GetString("qa_main_question_results");
            TextSendToVpads = rm.GetString("qa_main_b_sending");
            EditQuestionText = rm.GetString("qa_main_b_edit_question");
            AskQuestionAgainText = rm.GetString("qa_main_b_ask");
            DiscardQuestionText = rm.GetString("qa_main_b_delete_question");
            }
    }
}
