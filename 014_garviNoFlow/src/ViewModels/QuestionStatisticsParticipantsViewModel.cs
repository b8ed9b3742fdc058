/*
 * Builds and keeps the per-student result rows for one question and pushes them to a web view
 * script. UpdateParticipants reads the question (falling back to the session controller's current
 * one) and the session participants, turns each response into a QuestionStatisticsParticipantData
 * row, masks answer fields while right answers are hidden, and hands the list to
 * updateUIParticpantList. The handlers registered by EnableHandlers rebuild the rows when
 * participants change and track whether the question has ended, which gates the teacher's
 * correct-answer option. The sort methods reorder the same list in place, flip direction on a
 * repeated call, and publish it again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garviNo.Flow.Messages;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Flow.Services;
using garviNo.FlowUtils.messages;
using FlowDomain;
using Spinnaker.Core;
using Newtonsoft.Json;

namespace garviNo.Flow.ViewModels
{
    public class QuestionStatisticsParticipantsViewModel : FlowViewModel
    {
        /// <summary>
        /// True after a question end message and false after a send-to-all-devices message;
        /// together with ShowRightAnswer it decides ShowCorrectTeacherOption.
        /// </summary>
        private bool _questionEnd;
        /// <summary>
        /// Question whose responses fill the rows; when it is null, UpdateParticipants takes the
        /// session controller's current question.
        /// </summary>
        private FlowQuestion _currentQuestion;
        /// <summary>
        /// Sort direction flags: a sort method that finds its own flag set reverses the list,
        /// otherwise it sorts ascending and sets the flag. Each sort method and SetQuestion clear
        /// the other flags, so at most one is true. The last name sort uses
        /// _isRosterQuestionTypeSorted, the device id sort uses _isRosterResponseSorted, and both
        /// response sorts use _isRosterValorSorted.
        /// </summary>
        private bool _isRosterNumberSorted;
        private bool _isRosterTitleSorted;
        private bool _isRosterQuestionTypeSorted;
        private bool _isRosterResponseSorted;
        private bool _isRosterValorSorted;
        private bool _isRosterTimeSorted;
        private bool _isRosterStudentResponseSorted;
        private bool _isRosterGradeSorted;

        private bool _showCorrectTeacherOption;
        /// <summary>
        /// Passed to the page with ShowRightAnswer. It is set by the ShowRightAnswer setter and by
        /// the question send and end handlers.
        /// </summary>
        public bool ShowCorrectTeacherOption
        {
            get { return _showCorrectTeacherOption; }
            set { SetProperty("ShowCorrectTeacherOption", ref _showCorrectTeacherOption, value); }
        }

        private bool _showRightAnswer;
        public bool ShowRightAnswer
        {
            get
            {
                return _showRightAnswer;
            }
            // Recomputes the teacher option from the new value: it is true only when the question
            // has ended and right answers are shown. For example, _questionEnd false with value
            // true gives false.
            set
            {
                SetProperty("ShowRightAnswer", ref _showRightAnswer, value);

                if (_questionEnd && ShowRightAnswer)
                    ShowCorrectTeacherOption = true;
                else
                    ShowCorrectTeacherOption = false;
            }
        }

        private bool _readOnly;
        private bool _isConstructed;
        private bool _valueValidationError;
        private bool _commentExistStudent;
        private bool _commentExistTeacher;
        private string _valueStatsValidationError;
        private string _cssClass;
        private string _numeroCapText;
        private string _tituloCapText;
        private string _tipoPreCapText;
        private string _respCapText;
        private string _valCapText;
        private string _puntCapText;
        private string _tiemeCapText;
        private string _respCoCapText;
        private string _deviceIdText;
        private string _textNoData;
        private string _fristNameText;
        private string _participantTitleText;
        private string _lastNameText;
        private string _studentIdText;
        private string _openText;
        private string _respCorrectCapText;
        private string _respCapAlumnoText;

        /// <summary>
        /// Rows for the current question. The list is null until UpdateParticipants first runs, so
        /// the sort methods and updateUIParticpantList need that call first.
        /// </summary>
        private List<QuestionStatisticsParticipantData> _participants;

        public QuestionStatisticsParticipantsViewModel()
        {
        }
        /// <summary>
        /// Current question to analyze participant
        /// </summary>
        /// <param name="q"> FlowQuestion used to take student answer.</param>
        public void SetQuestion(FlowQuestion q)
        {
            // Clearing every sort flag makes the next sort call on a new or rebuilt list sort
            // ascending, rather than reverse an order the list no longer has.
            _isRosterNumberSorted = false;
            _isRosterTitleSorted = false;
            _isRosterQuestionTypeSorted = false;
            _isRosterResponseSorted = false;
            _isRosterValorSorted = false;
            _isRosterTimeSorted = false;
            _isRosterStudentResponseSorted = false;
            _isRosterGradeSorted = false;
            _currentQuestion = q;
        }

        /// <summary>
        /// Method to show / hide the correct answers also change the value of the Property ShawRightAnswer
        /// </summary>
        /// <param name="value"> Value bool to show answer</param>
        public void SetShowRightAnswer(bool value)
        {
            // Writes the field directly and only raises the notification. Unlike the
            // ShowRightAnswer setter, it does not recompute ShowCorrectTeacherOption.
            _showRightAnswer = value;
            RaisePropertyChanged("ShowRightAnswer");
        }

        public bool ReadOnly
        {
            get { return _readOnly; }
            set { SetProperty("ReadOnly", ref _readOnly, value); }
        }

        /// <summary>
        /// Sent to the page as the second script argument on each list update.
        /// </summary>
        public bool IsConstructed
        {
            get { return _isConstructed; }
            set { SetProperty("IsConstructed", ref _isConstructed, value); }
        }

        public bool ValueValidationError
        {
            get { return _valueValidationError; }
            set { SetProperty("ValueValidationError", ref _valueValidationError, value); }
        }

        public bool CommentExistStudent
        {
            get { return _commentExistStudent; }
            set { SetProperty("CommentExistStudent", ref _commentExistStudent, value); }
        }

        public bool CommentExistTeacher
        {
            get { return _commentExistTeacher; }
            set { SetProperty("CommentExistTeacher", ref _commentExistTeacher, value); }
        }

        public string ValueStatsValidationError
        {
            get { return _valueStatsValidationError; }
            set { SetProperty("ValueStatsValidationError", ref _valueStatsValidationError, value); }
        }

        public string CssClass
        {
            get { return _cssClass; }
            set { SetProperty("cssClass", ref _cssClass, value); }
        }

        /// <summary>
        /// This caption and the ones below are filled by ChangeStringsLocalization from the
        /// resource manager.
        /// </summary>
        public string NumeroCapText
        {
            get { return _numeroCapText; }
            set { SetProperty("NumeroCapText", ref _numeroCapText, value); }
        }

        public string TituloCapText
        {
            get { return _tituloCapText; }
            set { SetProperty("TituloCapText", ref _tituloCapText, value); }
        }

        public string TipoPreCapText
        {
            get { return _tipoPreCapText; }
            set { SetProperty("TipoPreCapText", ref _tipoPreCapText, value); }
        }

        public string RespCapText
        {
            get { return _respCapText; }
            set { SetProperty("RespCapText", ref _respCapText, value); }
        }

        public string ValCapText
        {
            get { return _valCapText; }
            set { SetProperty("ValCapText", ref _valCapText, value); }
        }

        public string PuntCapText
        {
            get { return _puntCapText; }
            set { SetProperty("PuntCapText", ref _puntCapText, value); }
        }

        public string TiemeCapText
        {
            get { return _tiemeCapText; }
            set { SetProperty("TiemeCapText", ref _tiemeCapText, value); }
        }

        public string RespCoCapText
        {
            get { return _respCoCapText; }
            set { SetProperty("RespCoCapText", ref _respCoCapText, value); }
        }

        public string DeviceIdText
        {
            get { return _deviceIdText; }
            set { SetProperty("DeviceIdText", ref _deviceIdText, value); }
        }

        public string TextNoData
        {
            get { return _textNoData; }
            set { SetProperty("TextNoData", ref _textNoData, value); }
        }

        public string FristNameText
        {
            get { return _fristNameText; }
            set { SetProperty("FristNameText", ref _fristNameText, value); }
        }

        public string ParticipantTitleText
        {
            get { return _participantTitleText; }
            set { SetProperty("ParticipantTitleText", ref _participantTitleText, value); }
        }

        public string LastNameText
        {
            get { return _lastNameText; }
            set { SetProperty("LastNameText", ref _lastNameText, value); }
        }

        public string StudentIdText
        {
            get { return _studentIdText; }
            set { SetProperty("StudentIdText", ref _studentIdText, value); }
        }

        public string OpenText
        {
            get { return _openText; }
            set { SetProperty("OpenText", ref _openText, value); }
        }

		public string RespCorrectCapText
        {
			get { return _respCorrectCapText; }
			set { SetProperty("RespCorrectCapText", ref _respCorrectCapText, value); }
		}

		public string RespCapAlumnoText
        {
			get { return _respCapAlumnoText; }
			set { SetProperty("RespCapAlumnoText", ref _respCapAlumnoText, value); }
		}

        /// <summary>
        /// Builds the first set of rows. If SetQuestion was not called, UpdateParticipants resolves
        /// the question from the session controller.
        /// </summary>
        public void InitViewModel()
        {
            UpdateParticipants();
        }

        public void EnableHandlers()
        {
            // Visible marks the handlers as registered, so a second call returns early instead of
            // adding each handler twice.
            if (Visible)
                return;

            messageRouter.AddHandler<QuestionEndProcessMessage>(HandleQuestionEndProcessMessage);
            messageRouter.AddHandler<QuestionSendAllDevicesMessage>(HandleQuestionSendAllDevicesMessage);
            messageRouter.AddHandler<ParticipantsUpdatedMessage>(HandleParticipantsUpdatedMessage);

            Visible = true;
        }

        public void DisableHandlers()
        {
            // There is no Visible check here. Clearing Visible lets a later EnableHandlers
            // register the handlers again.
            messageRouter.RemoveHandler<QuestionEndProcessMessage>(HandleQuestionEndProcessMessage);
            messageRouter.RemoveHandler<QuestionSendAllDevicesMessage>(HandleQuestionSendAllDevicesMessage);
            messageRouter.RemoveHandler<ParticipantsUpdatedMessage>(HandleParticipantsUpdatedMessage);

            Visible = false;
        }

        private void HandleQuestionSendAllDevicesMessage(QuestionSendAllDevicesMessage msg)
        {
            // A new send reopens the question, so the teacher option is hidden and stays off
            // through ShowRightAnswer changes until the next end message.
            _questionEnd = false;
            ShowCorrectTeacherOption = false;
        }

        private void HandleParticipantsUpdatedMessage(ParticipantsUpdatedMessage msg)
        {
            // Rows are rebuilt only once a question has been set; before that, participant changes
            // are ignored.
            if (_currentQuestion != null)
            {
                UpdateParticipants();
            }
        }

        private void HandleQuestionEndProcessMessage(QuestionEndProcessMessage msg)
        {
            // Marks the question as ended and turns the teacher option on whatever ShowRightAnswer
            // holds. Both notifications are raised so bindings read the two values again.
            _questionEnd = true;
            ShowCorrectTeacherOption = true;
            RaisePropertyChanged("ShowCorrectTeacherOption");
            RaisePropertyChanged("ShowRightAnswer");
        }

        /// <summary>
        /// Same rebuild as UpdateParticipants, so each row reads TeacherValue, TeacherComment and
        /// the teacher-edited state from its response again.
        /// </summary>
        public void UpdateParticipantsTeacherEvalutaion()
        {
            UpdateParticipants();
        }

        public void UpdateParticipants()
        {
            // A fresh list each time, so rows from an earlier question or an earlier pass do not
            // carry over.
            _participants = new List<QuestionStatisticsParticipantData>();
            // Resets the sort flags, because the rebuilt list comes back in session participant
            // order.
            SetQuestion(_currentQuestion);

            if (_currentQuestion == null)
            {
                // Fallback when no question was set; later calls reuse this question through the
                // field.
                _currentQuestion = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentQuestion;
            }

            // Iterates a copy of the session's participant collection rather than the collection
            // itself.
            List<ITeachingSessionStudent> participants = new List<ITeachingSessionStudent>(ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.Participants);

            lock (participants)
            {
                // The foreach casts each entry to FlowParticipant. Students with no response to
                // this question get no row.
                foreach (FlowParticipant p in participants)
                {
                    FlowResponse pr = _currentQuestion.GetResponseByStudentId(p.Student.StudentId);

                    if (pr == null)
                        continue;

                    // Numbers and times are stored as their ToString text, and ValueStats starts
                    // as the automatic score.
                    QuestionStatisticsParticipantData newParticipant = new QuestionStatisticsParticipantData
                    {
                        StudentId = p.Student.StudentId,
                        FirstName = p.Student.FirstName,
                        LastName = p.Student.LastName,
                        DeviceId = p.FlowDevice.DeviceId,
                        ValueStats = pr.Value.ToString(),
                        IsCorrect = pr.IsCorrectResponse,
                        QuestionValue = _currentQuestion.getQuestionDefinition().Value,
                        StudentComment = pr.Comment,
                        TeacherComment = pr.TeacherComment,
                        TimeToResponse = pr.TimeToResponse.ToString(),
                        Number = _currentQuestion.QuestionNumber,
                        DeviceType = p.FlowDevice.DeviceInfo.Type.ToString()
                    };

                    // A row is visible when there is an answer, or when there is no answer but a
                    // comment. For example, Response null with Comment "late" is visible, while
                    // Response null with an empty Comment is hidden.
                    newParticipant.Visible = pr.Response != null || (pr.Response == null && !String.IsNullOrEmpty(pr.Comment));

                    // Turns the raw response into display text for the question type, as described
                    // on SetCorrectLabelResponse.
                    newParticipant.Response = SetCorrectLabelResponse(pr, newParticipant);

                    // A teacher correction replaces the automatic score. For example, Value 0 with
                    // TeacherValue 5 shows "5" and marks the row as edited.
                    if (pr.CorrectResponseByTeacher)
                    {
                        newParticipant.TeacherEdited = true;
                        newParticipant.ValueStats = pr.TeacherValue.ToString();
                    }
                    else
                    {
                        newParticipant.TeacherEdited = false;
                    }

                    CommentExistStudent = !String.IsNullOrEmpty(newParticipant.StudentComment);

                    // Masking happens after every other field is filled, so flags and comments
                    // still reach the page. While answers are hidden, the grade and time sorts see
                    // "---" in every row.
                    if (!ShowRightAnswer)
                    {
                        newParticipant.Response = "---";
                        newParticipant.TimeToResponse = "---";
                        newParticipant.ValueStats = "---";
                    }

                    lock (_participants)
                    {
                        _participants.Add(newParticipant);
                    }
                }

                // Publishes once, after all rows are built.
                updateUIParticpantList();
            }
        }

        /// <summary>
        /// Returns the display text for a response and sets ShowPlay on the row. A true/false
        /// answer with a value becomes localized True or False text. An Unsupported question gets
        /// empty text, with ShowPlay true when the device is not a vPad or a response exists. Any
        /// other type, or a true/false question with a null response, passes the raw response
        /// through. The caller assigns the result to Response.
        /// </summary>
        public string SetCorrectLabelResponse(FlowResponse p, QuestionStatisticsParticipantData newParticipant)
        {
            newParticipant.ShowPlay = false;
            if (_currentQuestion.getQuestionDefinition().QuestionType == QuestionType.TrueFalse && p.Response != null)
            {
                var resp = FriendlyResponseInTrueFalseQuestion(p.Response);
                return resp;
            }

            if (_currentQuestion.getQuestionDefinition().QuestionType == QuestionType.Unsupported)
            {
                newParticipant.ShowPlay = (newParticipant.DeviceType != FlowDeviceType.vPad.ToString()) || !String.IsNullOrEmpty(p.Response);
                var resp = string.Empty;
                newParticipant.Response = resp;
                return resp;
            }

            else
            {
                var resp = p.Response;
                newParticipant.Response = resp;
                return resp;
            }
        }

        /// <summary>
        /// Maps true/false codes with a case-sensitive ordinal compare: "A", "1" or "T" give the
        /// newq_true text, and "B", "2" or "F" give newq_false. Anything else, for example "t" or
        /// "C", gives an empty string.
        /// </summary>
        public string FriendlyResponseInTrueFalseQuestion(string response)
        {
            var trueFalseResponse = string.Empty;
            if (string.Compare(response, "A", StringComparison.Ordinal) == 0 || string.Compare(response, "1", StringComparison.Ordinal) == 0 || string.Compare(response, "T", StringComparison.Ordinal) == 0)
                trueFalseResponse = rm.GetString("newq_true");
            if (string.Compare(response, "B", StringComparison.Ordinal) == 0 || string.Compare(response, "2", StringComparison.Ordinal) == 0 || string.Compare(response, "F", StringComparison.Ordinal) == 0)
                trueFalseResponse = rm.GetString("newq_false");

            return trueFalseResponse;
        }

        /// <summary>
        /// Sorts ascending by student id on the first call and reverses on repeated calls. For
        /// example, ids "S2", "S10", "S1" sort ordinally to "S1", "S10", "S2", and a second call
        /// gives "S2", "S10", "S1".
        /// </summary>
        public void SortResultsByStudentId()
        {
            _isRosterTitleSorted = false;
            _isRosterQuestionTypeSorted = false;
            _isRosterResponseSorted = false;
            _isRosterValorSorted = false;
            _isRosterTimeSorted = false;
            _isRosterStudentResponseSorted = false;
            _isRosterGradeSorted = false;

            if (_isRosterNumberSorted == true)
            {
                _participants.Reverse();
            }
            else
            {
                _isRosterNumberSorted = true;
                _participants.Sort(delegate(QuestionStatisticsParticipantData question1, QuestionStatisticsParticipantData question2) { return string.CompareOrdinal(question1.StudentId, question2.StudentId); });
            }

            updateUIParticpantList();

        }

        /// <summary>
        /// Same toggle as the student id sort, using an ordinal compare on first name, so uppercase
        /// letters come before lowercase.
        /// </summary>
        public void SortResultsByFristName()
        {
            _isRosterNumberSorted = false;
            _isRosterQuestionTypeSorted = false;
            _isRosterResponseSorted = false;
            _isRosterValorSorted = false;
            _isRosterTimeSorted = false;
            _isRosterStudentResponseSorted = false;
            _isRosterGradeSorted = false;

            if (_isRosterTitleSorted == true)
            {
                _participants.Reverse();
            }
            else
            {
                _isRosterTitleSorted = true;
                _participants.Sort(delegate(QuestionStatisticsParticipantData question1, QuestionStatisticsParticipantData question2) { return string.CompareOrdinal(question1.FirstName, question2.FirstName); });
            }

            updateUIParticpantList();
        }

        /// <summary>
        /// Ordinal sort by last name; its direction is tracked in _isRosterQuestionTypeSorted.
        /// </summary>
        public void SortResultsByLastName()
        {
            _isRosterNumberSorted = false;
            _isRosterTitleSorted = false;
            _isRosterResponseSorted = false;
            _isRosterValorSorted = false;
            _isRosterTimeSorted = false;
            _isRosterStudentResponseSorted = false;
            _isRosterGradeSorted = false;

            if (_isRosterQuestionTypeSorted == true)
            {
                _participants.Reverse();
            }
            else
            {
                _isRosterQuestionTypeSorted = true;
                _participants.Sort(delegate(QuestionStatisticsParticipantData question1, QuestionStatisticsParticipantData question2) { return string.CompareOrdinal(question1.LastName, question2.LastName); });
            }

            updateUIParticpantList();
        }

        /// <summary>
        /// Ordinal sort by device id; its direction is tracked in _isRosterResponseSorted.
        /// </summary>
        public void SortResultsByDeviceId()
        {
            _isRosterNumberSorted = false;
            _isRosterTitleSorted = false;
            _isRosterQuestionTypeSorted = false;
            _isRosterValorSorted = false;
            _isRosterTimeSorted = false;
            _isRosterStudentResponseSorted = false;
            _isRosterGradeSorted = false;

            if (_isRosterResponseSorted == true)
            {
                _participants.Reverse();
            }
            else
            {
                _isRosterResponseSorted = true;
                _participants.Sort(delegate(QuestionStatisticsParticipantData question1, QuestionStatisticsParticipantData question2) { return string.CompareOrdinal(question1.DeviceId, question2.DeviceId); });
            }

            updateUIParticpantList();
        }

        public void SortResultsByTime()
        {
            _isRosterNumberSorted = false;
            _isRosterTitleSorted = false;
            _isRosterQuestionTypeSorted = false;
            _isRosterResponseSorted = false;
            _isRosterValorSorted = false;
            _isRosterStudentResponseSorted = false;
            _isRosterGradeSorted = false;

            if (_isRosterTimeSorted == true)
            {
                _participants.Reverse();
            }
            else
            {
                _isRosterTimeSorted = true;
                // Compares the time text ordinally, character by character, so for example "10"
                // sorts before "9".
                _participants.Sort(delegate(QuestionStatisticsParticipantData question1, QuestionStatisticsParticipantData question2) { return string.CompareOrdinal(question1.TimeToResponse, question2.TimeToResponse); });
            }

            updateUIParticpantList();
        }

        /// <summary>
        /// Leaves _isRosterValorSorted as it is, so the helper it calls can reverse the list on a
        /// second click. The helper is chosen by question type.
        /// </summary>
        public void SortResultsByResponseStudent()
        {
            _isRosterNumberSorted = false;
            _isRosterTitleSorted = false;
            _isRosterQuestionTypeSorted = false;
            _isRosterResponseSorted = false;
            _isRosterTimeSorted = false;
            _isRosterStudentResponseSorted = false;
            _isRosterGradeSorted = false;

            // Needs a current question. Numeric questions compare responses as integers; every
            // other type compares them as text.
            if (_currentQuestion.getQuestionDefinition().QuestionType == QuestionType.Numeric)
                SortResultsByResponseNumericQuestion();
            else
                SortResultsByResponseNotNumericQuestion();

            updateUIParticpantList();
        }

        /// <summary>
        /// Ordinal sort by the displayed response text, which for true/false questions is the
        /// localized word.
        /// </summary>
        private void SortResultsByResponseNotNumericQuestion()
        {
            if (_isRosterValorSorted == true)
            {
                _participants.Reverse();
            }
            else
            {
                _isRosterValorSorted = true;
                _participants.Sort(delegate(QuestionStatisticsParticipantData question1, QuestionStatisticsParticipantData question2) { return string.CompareOrdinal(question1.Response, question2.Response); });
            }
        }

        private void SortResultsByResponseNumericQuestion()
        {
            if (_isRosterValorSorted == true)
            {
                _participants.Reverse();
            }
            else
            {
                _isRosterValorSorted = true;
                _participants.Sort(
                    delegate(QuestionStatisticsParticipantData s1, QuestionStatisticsParticipantData s2)
                    {
                        // Integer responses sort after non-integer ones. Non-integers compare
                        // ordinally among themselves and integers compare by value, so "12",
                        // "abc", "3" sorts to "abc", "3", "12".
                        int n1, n2;
                        bool ok1 = Int32.TryParse(s1.Response, out n1);
                        bool ok2 = Int32.TryParse(s2.Response, out n2);
                        if (ok1 != ok2)
                            return ok1 ? 1 : -1;
                        if (!ok1)
                            return string.CompareOrdinal(s1.Response, s2.Response);
                        return n1.CompareTo(n2);
                    });
            }
        }

        /// <summary>
        /// Uses the same toggle as the other sorts. For example, "9.5" sorts before "10", the
        /// opposite of the ordinal order.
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

            if (_isRosterGradeSorted == true)
            {
                _participants.Reverse();
            }
            else
            {
                _isRosterGradeSorted = true;
                // Scores compare as numbers; masked rows hold "---" and compare as text.
                _participants.Sort(delegate(QuestionStatisticsParticipantData question1, QuestionStatisticsParticipantData question2) { double grade1, grade2; return double.TryParse(question1.ValueStats, out grade1) && double.TryParse(question2.ValueStats, out grade2) ? grade1.CompareTo(grade2) : string.CompareOrdinal(question1.ValueStats, question2.ValueStats); });
            }

            updateUIParticpantList();
        }

        /// <summary>
        /// A language change refreshes only the captions. Rows keep the true/false text built
        /// during the last UpdateParticipants.
        /// </summary>
        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization(false);
        }

        /// <summary>
        /// Reloads every caption from the resource manager; the silentChange argument is not read
        /// here.
        /// </summary>
        public override void ChangeStringsLocalization(bool silentChange = false)
        {
            TextNoData = rm.GetString("qs_part_stu_table_no_data");
            ParticipantTitleText = rm.GetString("qs_part_participants");
            DeviceIdText = rm.GetString("qs_part_vpad_deviceid");
            StudentIdText = rm.GetString("qs_part_student_id");
            FristNameText = rm.GetString("qs_part_first_name");
            LastNameText = rm.GetString("qs_part_last_name");
            NumeroCapText = rm.GetString("qs_part_t_number");
            TituloCapText = rm.GetString("qs_part_t_title");
            TipoPreCapText = rm.GetString("qs_part_t_title");
            RespCapText = rm.GetString("qs_part_t_Answer");
            ValCapText = rm.GetString("qs_part_t_score");
            RespCapAlumnoText = rm.GetString("qs_part_t_grade");
            PuntCapText = rm.GetString("qs_part_t_grade");
            TiemeCapText = rm.GetString("qs_part_t_temp");
            RespCorrectCapText = rm.GetString("qs_part_t_right_answer");
        }

        /// <summary>
        /// Touch mode changes nothing in this view.
        /// </summary>
        public override void HandleChangeToTouchMode(TouchModeMessage msg)
        {
        }

        /// <summary>
        /// Call javascript funcction in the webView to show the _participants
        /// </summary>
        public void updateUIParticpantList()
        {
            // Serializes the whole list without indentation and passes it to the
            // qspv_updateParticipants script. Before the call, each backslash-u sequence gets an
            // extra backslash and apostrophes are escaped. The last argument is "true" only when
            // the teacher option and right answers are both on.
            var jsonP = JsonConvert.SerializeObject(_participants, Formatting.None);
            ExecuteScriptFunction("qspv_updateParticipants", jsonP.Replace("\\u", "\\\\u").Replace("'", "\\'"), (IsConstructed) ? "true" : "false",
                (ShowCorrectTeacherOption && ShowRightAnswer) ? "true" : "false");
        }

        /// <summary>
        /// Does nothing; handlers stay registered until DisableHandlers runs.
        /// </summary>
        public override void Close() { }


		/// <summary>
		/// Returns the list object itself, or null before the first rebuild. Later sorts reorder
		/// what the caller holds, but UpdateParticipants replaces the field with a new list the
		/// caller does not see.
		/// </summary>
		public IEnumerable<QuestionStatisticsParticipantData> GetParticipants()
		{
			return _participants;
		}
	}
}
