/*
 * Drives a response grid that lists every session participant with a status of Pending,
 * OneResponse or MultiResponse for the session's last question. Rows are rebuilt from the
 * SessionController's current session when a ParticipantsUpdatedMessage arrives. Their statuses
 * are recomputed in place when question statistics update, or when the window opens on a question
 * other than the one last seen from statistics. Statistics messages are subscribed only between
 * EnableHandlers and DisableHandlers, and every touch of the participant list happens under a lock
 * on that list. It also holds localized labels, the filter choice, a loading pop-up and maximize
 * or pin toggles, which it announces through the message router.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using garviNo.Cornerstone.Messaging;
using garviNo.Flow.Messages;
using garviNo.Flow.Services;
using garviNo.Flow.ViewModels;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using FlowDomain;
using garviNo.FlowUtils;
using garviNo.FlowUtils.messages;
using Spinnaker.Core;

namespace garviNo.Flow.ViewModels
{
    public class ResponseGridViewModel : FlowViewModel
    {
        private const int NUMBER_OF_PARTICIPANTS = 200;
        public bool IsChangeAllowed;
        /// <summary>
        /// Last question reported by a statistics update; compared on window open to decide whether
        /// row statuses are stale.
        /// </summary>
        private FlowQuestion _currentQuestion;
        private PopUpViewModel _popUpViewModel;
        private bool _showAlert;
        /// <summary>
        /// Field chosen by the ClickFilterBy methods; starts at StudentId.
        /// </summary>
        private FilterType _selectedFilter;
        private bool _pending;
        // For internacionalization
        private string _labelStudentId;
        private string _labelStudentName;
        private string _lonlyPending;
        private string _labelStudentLastname;
        private string _lorderReports;
        private string _lparticipants;
        private string _lTitleResponseGrid;
        private bool _maximize;
        private bool _pinEnable;

        /// <summary>
        /// Cleared and refilled in place by LoadParticipants, so the lock always guards the same
        /// list instance.
        /// </summary>
        private List<ResponseGridParticipantViewModel> _participants;

        /// <summary>
        /// Handlers for window events, participant updates and question starts stay registered for
        /// the object's lifetime; only the statistics handler is added and removed with the window.
        /// </summary>
        public ResponseGridViewModel()
        {
            _participants = new List<ResponseGridParticipantViewModel>();
            messageRouter.AddHandler<EventWindowsResponseGridMessage>(HandleEventWindowsResponseGridMessage);
            messageRouter.AddHandler<ParticipantsUpdatedMessage>(HandleParticipantsUpdatedMessage);
            messageRouter.AddHandler<QuestionStartMessage>(HandleQuestionStartMessage);
            _selectedFilter = FilterType.StudentId;
            RaisePropertyChanged("SelectedFilter");
            PopUpViewModel = new PopUpViewModel();
            IsTouchModeHeader = "headerAll";
            // Fills the labels so bindings have text before any language change message arrives.
            ChangeStringsLocalization();
        }

        public PopUpViewModel PopUpViewModel
        {
            get { return _popUpViewModel; }
            set { SetProperty("PopUpViewModel", ref _popUpViewModel, value); }
        }

        public bool ShowAlert
        {
            get { return _showAlert; }
            set { SetProperty("ShowAlert", ref _showAlert, value); }
        }

        public string SelectedFilter
        {
            get
            {
                return _selectedFilter.ToString();
            }
            set
            {
                var filterType = _selectedFilter.ToString();
                SetProperty("SelectedFilter", ref filterType, value);
            }
        }

        public bool Pending
        {
            set
            {
                SetProperty("Pending", ref _pending, value);
                RaisePropertyChanged("Participants");
            }
            get
            {
                return _pending;
            }
        }

        /// <summary>
        /// Shows the loading pop-up with the given text.
        /// </summary>
        /// <param name="text"></param>
        public void ShowLoading(string text)
        {
            // The same text is used as header and body, and ShowAlert mirrors the pop-up's Show
            // flag so both are set together; HideLoading clears both.
            PopUpViewModel.MessageType = (int)PopUpViewModel.PopupMessageTypes.LOADING;
            PopUpViewModel.ContentMessage = text;
            PopUpViewModel.HeaderText = text;
            PopUpViewModel.Show = true;
            ShowAlert = true;
        }

        public void HideLoading()
        {
            PopUpViewModel.Show = false;
            ShowAlert = false;
        }

        public string LabelStudentId
        {
            get { return _labelStudentId; }
            set { SetProperty("LabelStudentId", ref _labelStudentId, value); }
        }

        public string LabelStudentName
        {
            get { return _labelStudentName; }
            set { SetProperty("LabelStudentName", ref _labelStudentName, value); }
        }

        public string LOnlyPending
        {
            get { return _lonlyPending; }
            set { SetProperty("LOnlyPending", ref _lonlyPending, value); }
        }

        public string LabelStudentLastname
        {
            get { return _labelStudentLastname; }
            set { SetProperty("LabelStudentLastname", ref _labelStudentLastname, value); }
        }

        public string LOrderReports
        {
            get { return _lorderReports; }
            set { SetProperty("LOrderReports", ref _lorderReports, value); }
        }

        public string LParticipants
        {
            get { return _lparticipants; }
            set { SetProperty("LParticipants", ref _lparticipants, value); }
        }

        public string LTitleResponseGrid
        {
            get { return _lTitleResponseGrid; }
            set { SetProperty("LTitleResponseGrid", ref _lTitleResponseGrid, value); }
        }

        public bool Maximize
        {
            get { return _maximize; }
            set { SetProperty("Maximize", ref _maximize, value); }
        }

        public bool PinEnable
        {
            get { return _pinEnable; }
            set { SetProperty("PinEnable", ref _pinEnable, value); }
        }

        public IEnumerable<ResponseGridParticipantViewModel> Participants
        {
            get
            {
                // Because this is an iterator, the lock is taken when enumeration starts and held
                // until it finishes or the enumerator is disposed, so LoadParticipants cannot
                // clear the list mid-enumeration.
                lock (_participants)
                {
                    foreach (var participant in _participants)
                    {
                        yield return participant;
                    }
                }
            }
        }

        public void HandleEventWindowsResponseGridMessage(EventWindowsResponseGridMessage msg)
        {
            switch (msg.Event)
            {
                // Opening subscribes to statistics first, then refreshes statuses only if the last
                // question compares unequal to the one last seen in a statistics update. For
                // example, a question started while the window was closed leaves _currentQuestion
                // on the old one, so the rows are recomputed.
                case EventWindows.Open:
                    EnableHandlers();
                    var question = (FlowQuestion)ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.GetLastQuestion();
                    if (_currentQuestion != question)
                    {
                        RefreshParticipants();
                    }
                    break;
                case EventWindows.Close:
                    DisableHandlers();
                    break;
            }
        }

        public void EnableHandlers()
        {
            // Visible stops the statistics handler being added twice when Open arrives while the
            // window is already open; DisableHandlers removes it unconditionally.
            if (Visible)
            {
                return;
            }
            messageRouter.AddHandler<QuestionStatisticsUpdatedMessage>(HandleQuestionStatisticsUpdatedMessage);
            Visible = true;
        }

        public void DisableHandlers()
        {
            messageRouter.RemoveHandler<QuestionStatisticsUpdatedMessage>(HandleQuestionStatisticsUpdatedMessage);
            Visible = false;
        }

        public void LoadParticipants()
        {
            // The list is cleared and refilled inside the lock so readers never see it half built;
            // each row's status is computed against the last question, or is Pending when there is
            // no question yet.
            lock (_participants)
            {
                var question = (FlowQuestion)ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.GetLastQuestion();
                var participants = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.Participants.ToArray();
                _participants.Clear();
                foreach (FlowParticipant p in participants)
                {
                    var participant = new ResponseGridParticipantViewModel(p);
                    var result = (question != null) ? SetParticipantClass(question.GetResponseByStudentId(p.Student.StudentId), question, p): ResponseGridParticipantViewModel.GridParticipantStatus.Pending;
                    participant.SetStatus(result);

                    _participants.Add(participant);

                }
            }
            // Raised after the lock is released so the grid rebinds to the complete list.
            RaisePropertyChanged("Participants");
        }

        public void RefreshParticipants()
        {
            // Unlike LoadParticipants, rows are kept and only their statuses change; each
            // SetStatus raises its own Status notification, so no Participants notification is
            // raised here.
            lock (_participants)
            {
                var question = (FlowQuestion)ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.GetLastQuestion();
                foreach (var p in _participants)
                {
                    var result = (question != null) ? SetParticipantClass(question.GetResponseByStudentId(p.StudentId), question, p.Participant) : ResponseGridParticipantViewModel.GridParticipantStatus.Pending;
                    p.SetStatus(result);
                }
            }
        }

        /// <summary>
        /// Only computes a status. For a ConstructedResponse question from a device whose type
        /// isn't Other, the response's Comment decides; otherwise its Response text does. A null
        /// response or empty text gives Pending, and non-empty text gives OneResponse, or
        /// MultiResponse when isChanged is set. For example, a non-constructed question answered
        /// "B" and never changed is OneResponse.
        /// </summary>
        private static ResponseGridParticipantViewModel.GridParticipantStatus SetParticipantClass(FlowResponse currentResponse, FlowQuestion currentQuestion, FlowParticipant p)
        {
            var result = ResponseGridParticipantViewModel.GridParticipantStatus.Pending;
            var oneResponse = ResponseGridParticipantViewModel.GridParticipantStatus.OneResponse;
            var multiResponse = ResponseGridParticipantViewModel.GridParticipantStatus.MultiResponse;

            if (currentQuestion.getQuestionDefinition().QuestionType == QuestionType.ConstructedResponse && p.FlowDevice.DeviceInfo.Type != FlowDeviceType.Other)
            {
                //Open Ended Student Tablet  
                if (currentResponse != null && !String.IsNullOrEmpty(currentResponse.Comment))
                {
                    result = currentResponse.isChanged ? multiResponse : oneResponse;
                }
            }
            else if (currentResponse != null && !String.IsNullOrEmpty(currentResponse.Response))
            {
                result = currentResponse.isChanged ? multiResponse : oneResponse;
            }
            return result;
        }

        /// <summary>
        /// Each ClickFilterBy method sets the field directly and raises SelectedFilter
        /// unconditionally.
        /// </summary>
        public void ClickFilterByStudentId()
        {
            _selectedFilter = FilterType.StudentId;
            RaisePropertyChanged("SelectedFilter");
        }

        public void ClickFilterByStudentName()
        {
            _selectedFilter = FilterType.FirstName;
            RaisePropertyChanged("SelectedFilter");
        }

        public void ClickFilterByStudentLastname()
        {
            _selectedFilter = FilterType.LastName;
            RaisePropertyChanged("SelectedFilter");
        }


        private void HandleQuestionStatisticsUpdatedMessage(QuestionStatisticsUpdatedMessage msg)
        {
            // Records the question so the next window open can tell whether statuses are already
            // current.
            _currentQuestion = msg.question;
            RefreshParticipants();
        }

        private void HandleParticipantsUpdatedMessage(ParticipantsUpdatedMessage msg)
        {
            LoadParticipants();
        }

        /// <summary>
        /// A new question resets every row to Pending and makes it visible, without consulting the
        /// session.
        /// </summary>
        private void HandleQuestionStartMessage(QuestionStartMessage msg)
        {
            lock (_participants)
            {
                foreach (var participant in _participants)
                {
                    participant.SetStatus(ResponseGridParticipantViewModel.GridParticipantStatus.Pending);
                    participant.IsVisible = true;
                }
            }
        }

        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization();
        }

        /// <summary>
        /// Reads each label from the resource manager rm by key; a language change message reruns
        /// this, so bound labels switch at once.
        /// </summary>
        public override sealed void ChangeStringsLocalization(bool silentChange = false)
        {
            LabelStudentId = rm.GetString("rg_o_student_id");
            LabelStudentName = rm.GetString("rg_o_first_name");
            LabelStudentLastname = rm.GetString("rg_o_last_name");
            LOnlyPending = rm.GetString("rg_o_pending");
            LOrderReports = rm.GetString("rg_l_order_by");
            LParticipants = rm.GetString("rg_l_participants");
            LTitleResponseGrid = rm.GetString("rg_title_response");
        }

        public override void HandleChangeToTouchMode(TouchModeMessage msg)
        {
            // The header class string gains touchMode when touch mode is on.
            IsTouchModeHeader = msg.TouchMode ? "headerAll touchMode" : "headerAll";
        }

        public override void Close()
        {
            // Closing is announced as a Close event rather than done here; when that event reaches
            // HandleEventWindowsResponseGridMessage, it calls DisableHandlers.
            EventWindowsResponseGridMessage responseGridMessage = new EventWindowsResponseGridMessage();

            responseGridMessage.Event = EventWindows.Close;

            messageRouter.HandleMessage(responseGridMessage);
        }

        public void Restore()
        {
            // Toggles first so the message carries the new state; e.g. false becomes true, and
            // Maximize true is sent with the Maximice event.
            Maximize = !Maximize;
            var response = new EventWindowsResponseGridMessage();
            response.Maximize = Maximize;
            response.Event = EventWindows.Maximice;

            messageRouter.HandleMessage(response);
        }


        public void SetPin()
        {
            // Same toggle-then-announce pattern for pinning.
            PinEnable = !PinEnable;
            var response = new EventWindowsResponseGridMessage();
            response.Pin = PinEnable;
            response.Event = EventWindows.Pin;

            messageRouter.HandleMessage(response);
        }


        /// <summary>
        /// Private, so callers see only its names through SelectedFilter.
        /// </summary>
        private enum FilterType
        {
            StudentId,
            FirstName,
            LastName
        }
    }
}
