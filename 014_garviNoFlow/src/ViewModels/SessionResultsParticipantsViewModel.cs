/*
 * Presents session results per participant: a list of visible participants and, once one is
 * picked, one row per question that participant answered, with the response, the grade and the
 * comments. UpdateListOfParticipantsResults rebuilds the participant list from the session
 * controller's current session and reapplies any selection through SelectShowQuestionStatistics,
 * which builds the question rows. The sort methods reorder those rows in place, and a repeated
 * call on the same column reverses them. In Test mode the rows are limited to the current test's
 * questions, each participant gets a completion percentage, and a test start clears the rows.
 * Handlers registered in EnableHandlers rebuild everything when participants or question
 * statistics change, and ChangeStringsLocalization reloads the captions from the resource manager.
 */
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Flow.Messages;
using garviNo.Flow.Services;
using garviNo.FlowUtils.messages;
using System;
using System.Collections.Generic;
using System.Linq;
using garviNo.Cornerstone.Domain;

using FlowDomain;
using Newtonsoft.Json;

namespace garviNo.Flow.ViewModels
{
    /// <summary>
    /// Holds both the participant list and the selected participant's question rows, so the two
    /// views share the selection state kept in StudentId, CurrentParticipant and the
    /// IsStudentSelected pair.
    /// </summary>
    public class SessionResultsParticipantsViewModel : FlowViewModel
    {
        #region Members

        /// <summary>
        /// Replaced by a new list on every rebuild in UpdateListOfParticipantsResults rather than
        /// cleared, so any copy taken earlier through Participants keeps the old entries.
        /// </summary>
        public List<SessionResultsParticipantViewModel> participants;
        /// <summary>
        /// Rows for the selected participant only; rebuilt from scratch by
        /// SelectShowQuestionStatistics, emptied on a test start, and reordered in place by the
        /// sort methods.
        /// </summary>
        public List<SessionResultsParticipantQuestionsAndResponses> participantsQuestions;

        /// <summary>
        /// Id of the participant whose rows are shown, or empty when none; responses are matched
        /// against it and participant entries are marked selected by it.
        /// </summary>
        private string StudentId = string.Empty;

        /// <summary>
        /// One flag per sortable column; each sort method sets its own flag and clears all the
        /// others, and a new selection clears every flag, so at most one is true at a time and the
        /// next click on that column reverses instead of sorting.
        /// </summary>
        private bool _isRosterNumberSorted;
        private bool _isRosterTitleSorted;
        private bool _isRosterQuestionTypeSorted;
        private bool _isRosterResponseSorted;
        private bool _isRosterValorSorted;
        private bool _isRosterTimeSorted;
        private bool _isRosterStudentResponseSorted;
        private bool _isRosterGradeSorted;

        /// <summary>
        /// Reflects the student comment of the rows built in SelectShowQuestionStatistics, which
        /// rewrites it for each row added.
        /// </summary>
        private bool _commentExistStudent = false;

        /// <summary>
        /// These two are always set together to opposite values, so the view can bind to either
        /// state without a converter.
        /// </summary>
        private bool _isStudentSelected;
        private bool _isNotStudentSelected;

        private bool _showCorrectTeacherOption;

        private bool _commentExistTeacher = false;

        private string _deviceIdText = string.Empty;
        private string _textNoData = string.Empty;

        /// <summary>
        /// FristNameText, LastNameText and StudentIdText get captions in ChangeStringsLocalization
        /// and are overwritten with the selected participant's data in
        /// SelectShowQuestionStatistics, so their content depends on which ran last.
        /// </summary>
        private string _fristNameText = string.Empty;
        private string _notaTotalInfoText = string.Empty;
        private string _notaText = string.Empty;
        private string _participantTitleText = string.Empty;
        private string _lastNameText = string.Empty;
        private string _studentIdText = string.Empty;
        private string _textAreaTeacherComent = string.Empty;
        private string _openText = string.Empty;

        /// <summary>
        /// Column captions for the question rows; GetDragText also uses them, in its own order, as
        /// the header line of the copied text.
        /// </summary>
        private string _numeroCapText = string.Empty;
        private string _tituloCapText = string.Empty;
        private string _tipoPreCapText = string.Empty;
        private string _respCapText = string.Empty;
        private string _valCapText = string.Empty;
        private string _puntCapText = string.Empty;
        private string _tiemeCapText = string.Empty;
        private string _respCoCapText = string.Empty;
        private string _respCorrectCapText = string.Empty;
        private string _ValueStatsTeacherValidationError = string.Empty;

        /// <summary>
        /// Captions for the selected participant's information panel, set only by
        /// ChangeStringsLocalization.
        /// </summary>
        private string _deviceIdInfoText = string.Empty;
        private string _studentIdInfoText = string.Empty;
        private string _fristNameInfoText = string.Empty;
        private string _lastNameInfoText = string.Empty;

        /// <summary>
        /// Fixed at construction; Test mode adds the test-start handler, limits rows to the current
        /// test's questions and enables completion percentages.
        /// </summary>
        private readonly ResultsMode _mode;
        /// <summary>
        /// Set by SelectShowQuestionStatistics and cleared by ShowResultsByParticipant and
        /// RemoveParticipantInformation; when not null, a rebuild of the participant list reselects
        /// this participant.
        /// </summary>
        public FlowParticipant CurrentParticipant = null;

        private TeacherCommentViewModel _teacherCommentViewModel;
        private PopUpViewModel _popUpViewModel;
        private bool _showAlert;
        private PopUpConstructedViewModel _popUpConstructedViewModel;

        #endregion

        #region Constructor Methods

        /// <summary>
        /// Starts with empty lists and the no-selection state, so the view shows the participant
        /// list first.
        /// </summary>
        public SessionResultsParticipantsViewModel(ResultsMode mode)
        {
            participants = new List<SessionResultsParticipantViewModel>();
            participantsQuestions = new List<SessionResultsParticipantQuestionsAndResponses>();
            IsNotStudentSelected = true;
            IsStudentSelected = false;
            PopUpConstructedViewModel = new PopUpConstructedViewModel();
            TeacherCommentViewModel = new TeacherCommentViewModel();
            _mode = mode;

            // Only Test mode clears the rows when a test starts; the handler is added here once
            // and is not removed by DisableHandlers.
            if (_mode == ResultsMode.Test)
                messageRouter.AddHandler<TestStartMessage>(HandleTestStartMessage);
            //Translates strings.
            RaisePropertyChanged("Mode");
            // ChangeStringsLocalization is sealed, so this call from the constructor cannot run a
            // derived override.
            ChangeStringsLocalization();
        }

        /// <summary>
        /// Hands out a snapshot: the list is copied under the lock and the copy is yielded, so
        /// callers can walk it while the backing list changes.
        /// </summary>
        public IEnumerable<SessionResultsParticipantViewModel> Participants
        {
            get
            {
                List<SessionResultsParticipantViewModel> tempPartList;
                lock (participants)
                {
                    // participants.ToList already makes a copy, and the List constructor copies it
                    // again; either copy is enough to detach the enumeration from the field.
                    tempPartList = new List<SessionResultsParticipantViewModel>(participants.ToList());
                }
                foreach (SessionResultsParticipantViewModel p in tempPartList)
                    yield return p;
            }
        }

        public IEnumerable<SessionResultsParticipantQuestionsAndResponses> ParticipantsQuestions
        {
            get
            {
                lock (ParticipantsQuestions)
                {
                    foreach (SessionResultsParticipantQuestionsAndResponses p in participantsQuestions)
                        yield return p;
                }
            }
        }

        public bool CommentExistStudent
        {
            get { return _commentExistStudent; }
            set { SetProperty<bool>("CommentExistStudent", ref _commentExistStudent, value); }
        }

        /// <summary>
        /// The setter raises property change through SetProperty; callers set IsNotStudentSelected
        /// to the opposite value right after.
        /// </summary>
        public bool IsStudentSelected
        {
            get { return _isStudentSelected; }
            set { SetProperty<bool>("IsStudentSelected", ref _isStudentSelected, value); }
        }

        public bool IsNotStudentSelected
        {
            get { return _isNotStudentSelected; }
            set { SetProperty<bool>("IsNotStudentSelected", ref _isNotStudentSelected, value); }
        }

        public bool ShowCorrectTeacherOption
        {
            get { return _showCorrectTeacherOption; }
            set { SetProperty<bool>("ShowCorrectTeacherOption", ref _showCorrectTeacherOption, value); }
        }

        public bool CommentExistTeacher
        {
            get { return _commentExistTeacher; }
            set { SetProperty<bool>("CommentExistTeacher", ref _commentExistTeacher, value); }
        }

        #endregion

        public string DeviceIdText
        {
            get { return _deviceIdText; }
            set { SetProperty<string>("DeviceIdText", ref _deviceIdText, value); }
        }

        public string TextNoData
        {
            get { return _textNoData; }
            set { SetProperty<string>("TextNoData", ref _textNoData, value); }
        }

        public string FristNameText
        {
            get { return _fristNameText; }
            set { SetProperty<string>("FristNameText", ref _fristNameText, value); }
        }

        public string NotaTotalInfoText
        {
            get { return _notaTotalInfoText; }
            set { SetProperty<string>("NotaTotalInfoText", ref _notaTotalInfoText, value); }
        }

        public string NotaText
        {
            get { return _notaText; }
            set { SetProperty<string>("NotaText", ref _notaText, value); }
        }

        public string ParticipantTitleText
        {
            get { return _participantTitleText; }
            set { SetProperty<string>("ParticipantTitleText", ref _participantTitleText, value); }
        }

        public string LastNameText
        {
            get { return _lastNameText; }
            set { SetProperty<string>("LastNameText", ref _lastNameText, value); }
        }

        public string StudentIdText
        {
            get { return _studentIdText; }
            set { SetProperty<string>("StudentIdText", ref _studentIdText, value); }
        }

        public string TextAreaTeacherComent
        {
            get { return _textAreaTeacherComent; }
            set { SetProperty<string>("TextAreaTeacherComent", ref _textAreaTeacherComent, value); }
        }

        public string OpenText
        {
            get { return _openText; }
            set { SetProperty<string>("OpenText", ref _openText, value); }
        }

        public string NumeroCapText
        {
            get { return _numeroCapText; }
            set { SetProperty<string>("NumeroCapText", ref _numeroCapText, value); }
        }

        public string TituloCapText
        {
            get { return _tituloCapText; }
            set { SetProperty<string>("TituloCapText", ref _tituloCapText, value); }
        }

        public string TipoPreCapText
        {
            get { return _tipoPreCapText; }
            set { SetProperty<string>("TipoPreCapText", ref _tipoPreCapText, value); }
        }

        public string RespCapText
        {
            get { return _respCapText; }
            set { SetProperty<string>("RespCapText", ref _respCapText, value); }
        }

        public string ValCapText
        {
            get { return _valCapText; }
            set { SetProperty<string>("ValCapText", ref _valCapText, value); }
        }

        public string PuntCapText
        {
            get { return _puntCapText; }
            set { SetProperty<string>("PuntCapText", ref _puntCapText, value); }
        }

        public string TiemeCapText
        {
            get { return _tiemeCapText; }
            set { SetProperty<string>("TiemeCapText", ref _tiemeCapText, value); }
        }

        public string RespCoCapText
        {
            get { return _respCoCapText; }
            set { SetProperty<string>("RespCoCapText", ref _respCoCapText, value); }
        }

        public string RespCorrectCapText
        {
            get { return _respCorrectCapText; }
            set { SetProperty<string>("RespCorrectCapText", ref _respCorrectCapText, value); }
        }

        public string ValueStatsTeacherValidationError
        {
            get { return _ValueStatsTeacherValidationError; }
            set
            {
                SetProperty<string>("ValueStatsTeacherValidationError", ref _ValueStatsTeacherValidationError, value);
            }
        }

        public string DeviceIdInfoText
        {
            get { return _deviceIdInfoText; }
            set { SetProperty<string>("DeviceIdInfoText", ref _deviceIdInfoText, value); }
        }

        public string StudentIdInfoText
        {
            get { return _studentIdInfoText; }
            set { SetProperty<string>("StudentIdInfoText", ref _studentIdInfoText, value); }
        }

        public string FristNameInfoText
        {
            get { return _fristNameInfoText; }
            set { SetProperty<string>("FristNameInfoText", ref _fristNameInfoText, value); }
        }

        public string LastNameInfoText
        {
            get { return _lastNameInfoText; }
            set { SetProperty<string>("LastNameInfoText", ref _lastNameInfoText, value); }
        }

        /// <summary>
        /// Exposes the mode enum as its name for binding; raised once in the constructor since the
        /// mode never changes afterwards.
        /// </summary>
        public string Mode { get { return _mode.ToString(); } }

        /// <summary>
        /// Registers the two update handlers only on the first call while the view is hidden; the
        /// Visible check keeps a second call from adding them twice.
        /// </summary>
        public void EnableHandlers()
        {
            if (Visible)
                return;

            messageRouter.AddHandler<ParticipantsUpdatedMessage>(HandleParticipantsUpdatedMessage);
            messageRouter.AddHandler<QuestionStatisticsUpdatedMessage>(HandleQuestionStatisticsUpdated);

            Visible = true;
        }
        
        /// <summary>
        /// Removes both update handlers and marks the view hidden, so the next EnableHandlers
        /// registers them again.
        /// </summary>
        public void DisableHandlers()
        {
            messageRouter.RemoveHandler<ParticipantsUpdatedMessage>(HandleParticipantsUpdatedMessage);
            messageRouter.RemoveHandler<QuestionStatisticsUpdatedMessage>(HandleQuestionStatisticsUpdated);

            Visible = false;
        }

        /// <summary>
        /// Any change to the participants rebuilds the whole list, including the selected
        /// participant's rows if that participant is still visible.
        /// </summary>
        public void HandleParticipantsUpdatedMessage(ParticipantsUpdatedMessage msg)
        {
            UpdateListOfParticipantsResults();
        }
        /// <summary>
        /// Returns from the detail view to the participant list.
        /// </summary>
        public void ShowResultsByParticipant()
        {
            IsStudentSelected = false;
            IsNotStudentSelected = true;
            // The selection is dropped before the rebuild so that UpdateListOfParticipantsResults
            // finds CurrentParticipant null and does not reopen the detail view.
            RemoveParticipantInformation();
            CurrentParticipant = null;
            UpdateListOfParticipantsResults();
            if (_mode == ResultsMode.Test)
                UpdateParticipantsList();
        }

        /// <summary>
        /// Fills completion percentages (Test mode only) for the participants already in the list
        /// and hides the teacher correction option.
        /// </summary>
        public void InitViewModel()
        {
            UpdateParticipantsList();
            this.ShowCorrectTeacherOption = false;
        }

        /// <summary>
        /// Rebuilds the participant list from the session's visible participants, reapplies the
        /// selection, refreshes completion percentages and notifies the view.
        /// </summary>
        public void UpdateListOfParticipantsResults()
        {
            // StudentId is cleared here and set again only if the selected participant is found
            // below, so a participant who is no longer visible leaves no rows matched to a stale
            // id.
            StudentId = string.Empty;
            // A fresh list is assigned instead of clearing the old one, so snapshots handed out by
            // Participants are not changed underneath their readers.
            participants = new List<SessionResultsParticipantViewModel>();
            List<ITeachingSessionStudent> teachingSessionStudents = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.Participants;
            // The lock is taken on the session's own participant list for the whole copy, so the
            // copy is not taken while the list is being changed by other code that locks the same
            // list.
            lock (teachingSessionStudents)
            {
                // Every session participant is cast to FlowParticipant, so an entry of another
                // ITeachingSessionStudent type throws here; hidden participants are skipped.
                foreach (SessionResultsParticipantViewModel p in teachingSessionStudents
                    .Cast<FlowParticipant>()
                    .Where(participant => participant.IsVisible)
                    .Select(participant => new SessionResultsParticipantViewModel
                    {
                        StudentId = participant.getStudent().StudentId,
                        DeviceId = participant.FlowDevice.DeviceId,
                        FirstName = participant.getStudent().FirstName,
                    })
                    )
                    participants.Add(p);
            }
            // Reselecting rebuilds the question rows from the latest responses and marks the
            // matching new entry as selected, since the new entries start unselected.
            if (CurrentParticipant != null)
            { 
                foreach (SessionResultsParticipantViewModel st in participants)
                {
                    if (st.StudentId == CurrentParticipant.Student.StudentId)
                    {
                        SelectShowQuestionStatistics(st.StudentId);
                    }
                }
            }
            // Runs only in Test mode, where it sets PercentCompleted on the new entries just
            // created.
            UpdateParticipantsList();
            RaisePropertyChanged("Participants");
        }

        /// <summary>
        /// Opens the detail view for one student: fills the header fields, the total grade and one
        /// row per question that the student answered.
        /// </summary>
        public void SelectShowQuestionStatistics(string studentIdSeleclt)
        {
            // The participant is looked up again by id, so CurrentParticipant always refers to the
            // session's current object for that student.
            CurrentParticipant = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.GetParticipantByStudentId(studentIdSeleclt);
            IsStudentSelected = true;
            IsNotStudentSelected = false;
            StudentId = studentIdSeleclt;
            StudentIdText = StudentId;
            DeviceIdText = CurrentParticipant.FlowDevice.DeviceId;
            FristNameText = CurrentParticipant.getStudent().FirstName;
            LastNameText = CurrentParticipant.getStudent().LastName;
            // The total comes from the session; ToString uses the current culture, so a total of
            // 7.5 may show as 7,5.
            double UserTotalGrade = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.GetUserTotalGrade(CurrentParticipant);
            NotaText = UserTotalGrade.ToString();

            // A new row list starts unsorted, so all sort flags are cleared below and the first
            // click on any column sorts rather than reverses.
            participantsQuestions = new List<SessionResultsParticipantQuestionsAndResponses>();
            _isRosterNumberSorted = _isRosterTitleSorted = _isRosterQuestionTypeSorted = _isRosterResponseSorted = false;
            _isRosterValorSorted = _isRosterTimeSorted = _isRosterStudentResponseSorted = _isRosterGradeSorted = false;

             // Outside Test mode every session question is considered; in Test mode this variable
             // is replaced by the filtered set below.
             System.Collections.Generic.ISet<ITeachingSessionQuestion> newListOfTeachingSessionQuestion = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.Questions;
            
            if (_mode == ResultsMode.Test)
            {
                // The matching questions are copied into a separate list, which then stands for the
                // session's set here; the session keeps all its questions.
                List<FlowQuestion> newListOfTeachingTestQuestion = new List<FlowQuestion>();
                // Only questions whose TestId equals the current test's id are kept, so questions
                // from earlier tests in the same session produce no rows.
                string currentTestId = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentTest.TestId;
                foreach (FlowQuestion testQuestion in ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.Questions)
                {
                    if (testQuestion.TestId == currentTestId)
                    {
                        newListOfTeachingTestQuestion.Add(testQuestion);
                    }
                }
                // The filtered questions go into a new HashSet, so the lock below is taken on that
                // private set rather than on the session's set in Test mode.
                newListOfTeachingSessionQuestion = new HashSet<ITeachingSessionQuestion>(newListOfTeachingTestQuestion);
            } 
            
            // Marks exactly the entry whose id matches, and clears the flag on every other entry.
            foreach (SessionResultsParticipantViewModel p in Participants)
                p.ParticipantSelected = (p.StudentId == StudentId);

            // Responses are read under locks on the question set and on each question's response
            // list, so these collections are not changed by code that locks them while rows are
            // built.
            lock (newListOfTeachingSessionQuestion)
            {
                foreach (FlowQuestion tsquestion in newListOfTeachingSessionQuestion)
                {
                    lock (tsquestion.StudentResponses)
                    {
                        foreach (FlowResponse teachingSessionQuestionResponse in tsquestion.StudentResponses)
                        {
                            // A row is built for each response of this student; a question the
                            // student did not answer produces no row.
                            if (((FlowParticipant)teachingSessionQuestionResponse.TeachingSessionStudent).getStudent().StudentId.CompareTo(StudentId) == 0)
                            {
                                // ValueStats starts as the automatic score and ValueStatsTeacher
                                // as the teacher's value; both are stored as text from ToString.
                                SessionResultsParticipantQuestionsAndResponses newParticipant = new SessionResultsParticipantQuestionsAndResponses
                                {
                                    InternalIdQues = tsquestion.getQuestionDefinition().InternalId,
                                    Number = tsquestion.QuestionNumber,
                                    QuestionTitle = tsquestion.getQuestionDefinition().Stem,
                                    DeviceId = DeviceIdText,
                                    QuestionType = tsquestion.QuestionTypeDescription(),
                                    QuestionValue = tsquestion.getQuestionDefinition().Value,
                                    ValueStats = teachingSessionQuestionResponse.Value.ToString(),
                                    ValueStatsTeacher = teachingSessionQuestionResponse.TeacherValue.ToString(),
                                    StudentComment = teachingSessionQuestionResponse.Comment,
                                    TeacherComment = teachingSessionQuestionResponse.TeacherComment,
                                    TimeToResponse = teachingSessionQuestionResponse.TimeToResponse.ToString(),
                                    StudentId = StudentId,
                                    DeviceType = ((FlowParticipant)teachingSessionQuestionResponse.TeachingSessionStudent).FlowDevice.DeviceInfo.Type.ToString()
                                };



                                // The correct-answer label comes from the question definition; for
                                // non-constructed questions an empty label is replaced by the
                                // localized "newq_none" text, while constructed questions keep it
                                // empty.
                                newParticipant.QuestionCorrectResponse = tsquestion.getQuestionDefinition().GetCorrectAnserwsLabel();
                                if ((tsquestion.getQuestionDefinition().QuestionType != QuestionType.ConstructedResponse) && String.IsNullOrEmpty(newParticipant.QuestionCorrectResponse))
                                    newParticipant.QuestionCorrectResponse = rm.GetString("newq_none");

                                // SetCorrectLabelResponse also sets ShowPlayResponse and Response
                                // on the row; its return value is assigned to Response again here.
                                newParticipant.Response = SetCorrectLabelResponse(tsquestion, teachingSessionQuestionResponse, newParticipant);
                                // IsConstructed and IsNotConstructed are always opposite, for
                                // binding either state.
                                newParticipant.IsConstructed = (tsquestion.getQuestionDefinition().QuestionType == QuestionType.ConstructedResponse);
                                newParticipant.IsNotConstructed = !(tsquestion.getQuestionDefinition().QuestionType == QuestionType.ConstructedResponse);
                               
                               
                                // When the teacher corrected the response, the grade column shows
                                // the teacher's value instead of the automatic one, and the sort
                                // by grade follows it.
                                if (teachingSessionQuestionResponse.CorrectResponseByTeacher)
                                {
                                    newParticipant.TeacherEdited = true;
                                    newParticipant.ValueStats = teachingSessionQuestionResponse.TeacherValue.ToString();
                                }
                                else
                                {
                                    newParticipant.TeacherEdited = false;
                                }
                                
                                // Set for every row, so after the loop it holds the value for the
                                // last row added.
                                CommentExistStudent = !string.IsNullOrEmpty(newParticipant.StudentComment);
                              
                                participantsQuestions.Add(newParticipant);
                            }
                        }
                    }
                }
            }
            // The view is notified once after all rows are built rather than per row.
            RaisePropertyChanged("ParticipantsQuestions");
        }

        /// <summary>
        /// Returns the text shown in the response column and sets the row's Response and
        /// ShowPlayResponse to match.
        /// </summary>
        public string SetCorrectLabelResponse(FlowQuestion quest, FlowResponse p, SessionResultsParticipantQuestionsAndResponses newParticipant)
        {
            // Cleared first so only constructed questions can turn the play option on.
            newParticipant.ShowPlayResponse = false;

            // A True/False response is turned into a localized word; a null response falls through
            // to the raw value at the end, so the row gets null.
            if (quest.getQuestionDefinition().QuestionType == QuestionType.TrueFalse && p.Response != null)
            {
                return FriendlyResponseInTrueFalseQuestion(p.Response);
            }
            else if (quest.getQuestionDefinition().QuestionType == QuestionType.ConstructedResponse)
            {
                // The play option shows when the student sent a response, or for any device whose
                // type is not vPad even with an empty response; the column itself shows "-" for
                // every constructed question.
                newParticipant.ShowPlayResponse = !String.IsNullOrEmpty(p.Response) || newParticipant.DeviceType != FlowDeviceType.vPad.ToString();
                string res = "-";
                newParticipant.Response = res;
                return res;
            }
            // Every other question type, and a True/False question with no response, shows the raw
            // response as stored.
            string res2 = p.Response;
            newParticipant.Response = res2;


            return res2;
        }

        /// <summary>
        /// Maps the raw True/False answer to the localized true or false word; "A", "1" or "T" give
        /// true, "B", "2" or "F" give false, and any other value gives an empty string.
        /// </summary>
        public string FriendlyResponseInTrueFalseQuestion(string Response)
        {
            string strNewResponse = string.Empty;
            if (Response.CompareTo("A") == 0 || Response.CompareTo("1") == 0 || Response.CompareTo("T") == 0)
            {
                strNewResponse = rm.GetString("newq_true");
            }

            // The two checks are independent but the value sets do not overlap, so at most one of
            // them changes the result.
            if (Response.CompareTo("B") == 0 || Response.CompareTo("2") == 0 || Response.CompareTo("F") == 0)
            {
                strNewResponse = rm.GetString("newq_false");
            }
            return strNewResponse;
        }

        /// <summary>
        /// Sorts the rows by question number, or reverses them if this column was the last one
        /// sorted.
        /// </summary>
        public void SortResultsByNumber()
        {
            _isRosterTitleSorted = false;
            _isRosterQuestionTypeSorted = false;
            _isRosterResponseSorted = false;
            _isRosterValorSorted = false;
            _isRosterTimeSorted = false;
            _isRosterStudentResponseSorted = false;
            _isRosterGradeSorted = false;

            // Reversal only flips the current order, so a second click gives descending order only
            // because the first click left the rows ascending.
            if (_isRosterNumberSorted)
            {
                participantsQuestions.Reverse();
            }
            else
            {
                _isRosterNumberSorted = true;
                // Numbers are compared as text, so question 10 sorts before question 2 ("1" is
                // less than "2").
                participantsQuestions.Sort((question1, question2) => string.CompareOrdinal(question1.Number.ToString(),
                    question2.Number.ToString()));
            }
            RaisePropertyChanged("ParticipantsQuestions");
        }

        /// <summary>
        /// Sorts the rows by question stem by ordinal text comparison, or reverses them on a
        /// repeated call.
        /// </summary>
        public void SortResultsByTitulo()
        {
            _isRosterNumberSorted = false;
            _isRosterQuestionTypeSorted = false;
            _isRosterResponseSorted = false;
            _isRosterValorSorted = false;
            _isRosterTimeSorted = false;
            _isRosterStudentResponseSorted = false;
            _isRosterGradeSorted = false;

            if (_isRosterTitleSorted)
            {
                participantsQuestions.Reverse();
            }
            else
            {
                _isRosterTitleSorted = true;
                // CompareOrdinal compares character codes, so all capital letters sort before
                // lower-case ones and a null title sorts first.
                participantsQuestions.Sort((question1, question2) => String.CompareOrdinal(question1.QuestionTitle, question2.QuestionTitle));
            }
            RaisePropertyChanged("ParticipantsQuestions");
        }

        /// <summary>
        /// Sorts the rows by the question type description, or reverses them on a repeated call.
        /// </summary>
        public void SortResultsByQuestionType()
        {
            _isRosterNumberSorted = false;
            _isRosterTitleSorted = false;
            _isRosterResponseSorted = false;
            _isRosterValorSorted = false;
            _isRosterTimeSorted = false;
            _isRosterStudentResponseSorted = false;
            _isRosterGradeSorted = false;

            if (_isRosterQuestionTypeSorted)
            {
                participantsQuestions.Reverse();
            }
            else
            {
                _isRosterQuestionTypeSorted = true;
                participantsQuestions.Sort((question1, question2) => String.CompareOrdinal(question1.QuestionType, question2.QuestionType));
            }
            RaisePropertyChanged("ParticipantsQuestions");
        }

        /// <summary>
        /// Sorts the rows by the response column text; for constructed questions that text is "-",
        /// so they group together.
        /// </summary>
        public void SortResultsByResponse()
        {
            _isRosterNumberSorted = false;
            _isRosterTitleSorted = false;
            _isRosterQuestionTypeSorted = false;
            _isRosterValorSorted = false;
            _isRosterTimeSorted = false;
            _isRosterStudentResponseSorted = false;
            _isRosterGradeSorted = false;

            if (_isRosterResponseSorted)
            {
                participantsQuestions.Reverse();
            }
            else
            {
                _isRosterResponseSorted = true;
                participantsQuestions.Sort((question1, question2) => String.CompareOrdinal(question1.Response, question2.Response));
            }
            RaisePropertyChanged("ParticipantsQuestions");
        }

        /// <summary>
        /// Sorts the rows by the question's value, compared as text, or reverses them on a repeated
        /// call.
        /// </summary>
        public void SortResultsByValor()
        {
            _isRosterNumberSorted = false;
            _isRosterTitleSorted = false;
            _isRosterQuestionTypeSorted = false;
            _isRosterResponseSorted = false;
            _isRosterTimeSorted = false;
            _isRosterStudentResponseSorted = false;
            _isRosterGradeSorted = false;

            if (_isRosterValorSorted)
            {
                participantsQuestions.Reverse();
            }
            else
            {
                _isRosterValorSorted = true;
                // Text comparison orders values such as 10 before 5, since "1" is less than "5".
                participantsQuestions.Sort((question1, question2) =>
                    string.CompareOrdinal(question1.QuestionValue.ToString(), question2.QuestionValue.ToString()));
            }
            RaisePropertyChanged("ParticipantsQuestions");
        }

        /// <summary>
        /// Sorts the rows by the response time text, or reverses them on a repeated call.
        /// </summary>
        public void SortResultsByTime()
        {
            _isRosterNumberSorted = false;
            _isRosterTitleSorted = false;
            _isRosterQuestionTypeSorted = false;
            _isRosterResponseSorted = false;
            _isRosterValorSorted = false;
            _isRosterStudentResponseSorted = false;
            _isRosterGradeSorted = false;

            if (_isRosterTimeSorted)
            {
                participantsQuestions.Reverse();
            }
            else
            {
                _isRosterTimeSorted = true;
                // Times are compared as their ToString text, so the order follows characters, not
                // durations.
                participantsQuestions.Sort((question1, question2) =>
                    string.CompareOrdinal(question1.TimeToResponse, question2.TimeToResponse));
            }
            RaisePropertyChanged("ParticipantsQuestions");
        }

        /// <summary>
        /// Uses the same key as SortResultsByResponse but its own flag, so switching between the
        /// two columns sorts again instead of reversing.
        /// </summary>
        public void SortResultsByResponseStudent()
        {
            _isRosterNumberSorted = false;
            _isRosterTitleSorted = false;
            _isRosterQuestionTypeSorted = false;
            _isRosterResponseSorted = false;
            _isRosterValorSorted = false;
            _isRosterTimeSorted = false;
            _isRosterGradeSorted = false;

            if (_isRosterStudentResponseSorted)
            {
                participantsQuestions.Reverse();
            }
            else
            {
                _isRosterStudentResponseSorted = true;
                participantsQuestions.Sort((question1, question2) =>
                    string.CompareOrdinal(question1.Response, question2.Response));
            }
            RaisePropertyChanged("ParticipantsQuestions");
        }

        /// <summary>
        /// Sorts the rows by numeric grade, or reverses them on a repeated call.
        /// </summary>
        public void SortResultsByGrade()
        {
            _isRosterNumberSorted = false;
            _isRosterTitleSorted = false;
            _isRosterQuestionTypeSorted = false;
            _isRosterResponseSorted = false;
            _isRosterValorSorted = false;
            _isRosterTimeSorted = false;
            _isRosterStudentResponseSorted = false;

            if (_isRosterGradeSorted)
            {
                participantsQuestions.Reverse();
            }
            else
            {
                _isRosterGradeSorted = true;
                // The grade is compared as the number in ValueStats, which holds the teacher value
                // when the teacher has edited the response.
                participantsQuestions.Sort((question1, question2) =>
                    double.Parse(question1.ValueStats).CompareTo(double.Parse(question2.ValueStats)));
            }
            RaisePropertyChanged("ParticipantsQuestions");
        }

        #region Teacher Comment To Student

        public TeacherCommentViewModel TeacherCommentViewModel
        {
            get { return _teacherCommentViewModel; }
            set { SetProperty<TeacherCommentViewModel>("TeacherCommentViewModel", ref _teacherCommentViewModel, value); }
        }

        #endregion

        #region HandleMethods
        /// <summary>
        /// Subscribed only in Test mode; a new test starts with an empty row list so rows of the
        /// previous test are not shown, while the selection flags are left as they are.
        /// </summary>
        private void HandleTestStartMessage(TestStartMessage msg)
        {
            participantsQuestions = new List<SessionResultsParticipantQuestionsAndResponses>();
            RaisePropertyChanged("ParticipantsQuestions");
        }

        /// <summary>
        /// New statistics may change grades and responses, so the whole list and the selected
        /// participant's rows are rebuilt.
        /// </summary>
        private void HandleQuestionStatisticsUpdated(QuestionStatisticsUpdatedMessage msg)
        {
           UpdateListOfParticipantsResults();
        }

        /// <summary>
        /// Reloads every caption in the new language; captions also set by the selection will show
        /// caption text until the next selection.
        /// </summary>
        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization();
        }

        /// <summary>
        /// Sets PercentCompleted on each listed participant as responses to the current test over
        /// its graded question count.
        /// </summary>
        public void UpdateParticipantsList()
        {
            // Se ejecuta solo para Test.
            if (_mode != ResultsMode.Test)
                return;

            // Survey questions are not counted, so the percentage is measured against graded
            // questions only.
            int numQuestionsCurrentTest = 0;
            foreach (FlowQuestionDefinition questionDefinition in ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentTest.QuestionDefinitions)
            {
                if (questionDefinition.QuestionType != QuestionType.Survey) numQuestionsCurrentTest++;
            }
            foreach (SessionResultsParticipantViewModel participant in Participants)
            {
                // Responses are counted by device id, so the count follows the device a
                // participant uses.
                int numResponsesCurrentTest = ApplicationContainer.Instance.ResolveConcrete<SessionController>().GetNumResponsesFromCurrentTestByDeviceId(participant.DeviceId);
                if (numQuestionsCurrentTest > 0)
                {
                    // Integer division truncates: 3 responses of 4 questions gives 3*100/4 = 75,
                    // and 2 of 3 gives 66, not 67.
                    participant.PercentCompleted = (numResponsesCurrentTest * 100 / numQuestionsCurrentTest).ToString();
                }
                else
                {
                    // Si numQuestionsCurrent == 0 entonces el test tiene question (surveys) y estas seran excluidas pero igual el estado es 100 %
                    participant.PercentCompleted = "100";
                }
            }
        }

        /// <summary>
        /// Drops the selection and unmarks every entry in a snapshot of the current list, leaving
        /// the header fields and rows as they are.
        /// </summary>
        public void RemoveParticipantInformation()
        {
            CurrentParticipant = null;
            IsNotStudentSelected = true;
            IsStudentSelected = false;
            foreach (SessionResultsParticipantViewModel p in Participants)
                p.ParticipantSelected = false;
        }
        #endregion

        /// <summary>
        /// Loads every caption from the resource manager; the silentChange argument is not used
        /// here.
        /// </summary>
        public override sealed void ChangeStringsLocalization(bool silentChange = false)
        {
            TextNoData = rm.GetString("sr_part_no_data");
            ParticipantTitleText = rm.GetString("sr_part_participants");
            // StudentIdText, FristNameText and LastNameText receive caption keys here and
            // participant data in SelectShowQuestionStatistics.
            StudentIdText = rm.GetString("sr_quest_id");
            FristNameText = rm.GetString("sr_part_t_first_name");
            LastNameText = rm.GetString("sr_part_t_last_name");
            NumeroCapText = rm.GetString("sr_part_t_number");
            TituloCapText = rm.GetString("sr_part_t_title");
            TipoPreCapText = rm.GetString("sr_part_t_question_type");
            RespCapText = rm.GetString("sr_part_t_answer");
            ValCapText = rm.GetString("sr_part_t_Question_grade");
            PuntCapText = rm.GetString("sr_part_t_score");
            TiemeCapText = rm.GetString("sr_part_t_time");
            RespCorrectCapText = rm.GetString("sr_part_t_right_answer");
            DeviceIdInfoText = rm.GetString("sr_part_t_device_id");
            StudentIdInfoText = rm.GetString("sr_part_t_id");
            FristNameInfoText = rm.GetString("sr_part_t_first_name");
            LastNameInfoText = rm.GetString("sr_part_t_last_name");
            NotaTotalInfoText = rm.GetString("sr_part_score");
        }
        
        public override void HandleChangeToTouchMode(TouchModeMessage msg)
        {
        }

        public override void Close()
        {
        }

        /// <summary>
        /// Builds the text of the selected participant's rows for dragging out: a header line of
        /// captions and one line per row, with fields separated by spaces; without a selection it
        /// returns an empty string.
        /// </summary>
        public string GetDragText()
        {
            if (CurrentParticipant == null) return String.Empty;

            string text = String.Empty;

            // The header order puts the correct answer before the question value, matching the
            // order of fields in each row below.
            text = text + NumeroCapText + " ";
            text = text + TituloCapText + " ";
            text = text + TipoPreCapText + " ";
            text = text + RespCorrectCapText + " ";
            text = text + ValCapText + " ";
            text = text + TiemeCapText + " ";
            text = text + RespCapText + " ";
            text = text + PuntCapText + "\n";
            foreach (SessionResultsParticipantQuestionsAndResponses item in ParticipantsQuestions)
            {
                text = text + item.Number + " ";
                text = text + item.QuestionTitle + " ";
                text = text + item.QuestionType + " ";
                // An empty correct-answer label is written as "--"; this covers constructed
                // questions, whose label is not replaced by the "none" text.
                text += item.QuestionCorrectResponse != String.Empty ? item.QuestionCorrectResponse + " " : "-- ";
                text = text + item.QuestionValue + " ";
                text = text + item.TimeToResponse + " ";
                // A null response, as from a True/False question without an answer, is written as
                // "--"; an empty response stays empty.
                text += item.Response != null ? item.Response + " " : "-- ";
                text = text + item.ValueStats + " ";
                text += "\n";

            }

            return text;
        }

        #region Popup related

        public PopUpViewModel PopUpViewModel
        {
            get { return _popUpViewModel; }
            set { SetProperty<PopUpViewModel>("PopUpViewModel", ref _popUpViewModel, value); }
        }

        public bool ShowAlert
        {
            get { return _showAlert; }
            set { SetProperty<bool>("ShowAlert", ref _showAlert, value); }
        }

        public PopUpConstructedViewModel PopUpConstructedViewModel
        {
            get { return _popUpConstructedViewModel; }
            set { SetProperty<PopUpConstructedViewModel>("PopUpConstructedViewModel", ref _popUpConstructedViewModel, value); }
        }

        #endregion

    }
}
