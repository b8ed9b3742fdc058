/*
 * Holds one row of session results: a participant's response to a single question. The row carries
 * student and device identity, the question's title, type, value and correct answer, response
 * timing, scores and comments. Nearly every property is a plain bound value that notifies through
 * SetProperty. ValueStatsTeacher is the one setter with logic: it accepts only text that parses as
 * a number in the current culture, stores it in normalised form, and reports bad input by
 * throwing, which a binding that validates on exceptions shows as an error. The language,
 * touch-mode and close overrides carry no behaviour.
 */
using System;
using FlowDomain;
using System.Windows;
using System.Globalization;
using System.Media;
using garviNo.FlowUtils.messages;
using garviNo.FlowUtils;
using garviNo.Flow.Messages;
using System.Linq;

namespace garviNo.Flow.ViewModels
{
    public class SessionResultsParticipantQuestionsAndResponses : FlowViewModel
    {
        private bool _participantSelected;
        public bool ParticipantSelected
        {
            get { return _participantSelected; }
            set { SetProperty(ref _participantSelected, value); }
        }

        private int _number;
        public int Number {
            get { return _number; }
            set { SetProperty(ref _number, value); }
        }

        private string _questionTitle;
        public string QuestionTitle {
            get { return _questionTitle; }
            set { SetProperty(ref _questionTitle, value); }
        }

        private string _questionCorrectResponse;
        public string QuestionCorrectResponse
        {
            get { return _questionCorrectResponse; }
            set { SetProperty(ref _questionCorrectResponse, value); }
        }

        private string _internalIdQues;
        public string InternalIdQues
        {
            get { return _internalIdQues; }
            set { SetProperty(ref _internalIdQues, value); }
        }

        private string _valueValidationError;
        public string ValueValidationError
        {
            get { return _valueValidationError; }
            set { SetProperty(ref _valueValidationError, value); }
        }

        private string _QuestionType;

        public string QuestionType
        {
            get { return _QuestionType; }
            set { SetProperty(ref _QuestionType, value); }
        }

        private string _timeToResponse;
        public string TimeToResponse
        {
            get { return _timeToResponse; }
            set { SetProperty(ref _timeToResponse, value); }
        }

        /// <summary>
        /// Numeric question value, kept apart from the text scores in ValueStats and
        /// ValueStatsTeacher.
        /// </summary>
        private double _QuestionValue;
        public double QuestionValue
        {
            get { return _QuestionValue; }
            set { SetProperty(ref _QuestionValue, value); }
        }

        private string _studentId;
        public string StudentId
        {
            get { return _studentId; }
            set { SetProperty(ref _studentId, value); }
        }

        private string _firstName;
        public string FirstName
        {
            get { return _firstName; }
            set { SetProperty(ref _firstName, value); }
        }

        private string _lastName;
        public string LastName
        {
            get { return _lastName; }
            set { SetProperty(ref _lastName, value); }
        }

        private string _deviceId;
        public string DeviceId
        {
            get { return _deviceId; }
            set { SetProperty(ref _deviceId, value); }
        }

        private string _response;
        public string Response
        {
            get { return _response; }
            set { SetProperty(ref _response, value); }
        }

        private string _value;
        public string ValueStats
        {
            get { return _value; }
            set { SetProperty(ref _value, value); }
        }

        /// <summary>
        /// After a valid set this holds the double's current-culture text, and after a rejected set
        /// it holds the raw text that was refused.
        /// </summary>
        private string _valueTeacher;
        public string ValueStatsTeacher
        {
            get { return _valueTeacher; }
            set
            {
                double tempVal;

                // Rejects null, empty and non-numeric text. NumberStyles.Any also admits thousands
                // separators, a currency symbol and parentheses, so "(3)" is accepted as -3 while
                // "abc" is refused.
                if (string.IsNullOrEmpty(value) || !double.TryParse(value, NumberStyles.Any, CultureInfo.CurrentCulture, out tempVal))
                {
                    // The refused text is still stored and notified before the throw, so the
                    // getter returns what was typed.
                    SetProperty(ref _valueTeacher, value);
                    // The message is the localized resource sr_part_error_val.
                    throw new ArgumentException(rm.GetString("sr_part_error_val"));
                }
                // A valid value is normalised, e.g. "  2.50 " becomes "2.5", and written to the
                // field.
                string normalised = tempVal.ToString();
                // A changed score notifies through the field; otherwise the comparison with the
                // parameter still notifies when the typed text differs from its normalised form.
                if (_valueTeacher != normalised)
                    SetProperty(ref _valueTeacher, normalised);
                else
                    SetProperty(ref value, _valueTeacher);
            }
        }

        private string _StudentComment;
        public string StudentComment
        {
            get { return _StudentComment; }
            set { SetProperty(ref _StudentComment, value); }
        }

        private string _TeacherComment;
        public string TeacherComment
        {
            get { return _TeacherComment; }
            set { SetProperty(ref _TeacherComment, value); }
        }

        /// <summary>
        /// Independent of TeacherComment: each has its own field, and setting one leaves the other
        /// unchanged.
        /// </summary>
        private string _TeacherComent;
        public string TeacherComent
        {
            get { return _TeacherComent; }
            set { SetProperty(ref _TeacherComent, value); }
        }

        /// <summary>
        /// IsConstructed and IsNotConstructed are stored separately and nothing here keeps them
        /// opposite, so the code filling the row must set both.
        /// </summary>
        private bool _IsConstructed;
        public bool IsConstructed
        {
            get { return _IsConstructed; }
            set { SetProperty(ref _IsConstructed, value); }
        }

        private bool _IsNotConstructed;
        public bool IsNotConstructed
        {
            get { return _IsNotConstructed; }
            set { SetProperty(ref _IsNotConstructed, value); }
        }

        private bool _isCorrect;
        public bool IsCorrect
        {
            get { return _isCorrect; }
            set { SetProperty(ref _isCorrect, value); }
        }

        private string _constructed;
        public string Constructed
        {
            get { return _constructed; }
            set { SetProperty(ref _constructed, value); }
        }

        private bool _ReadOnly;

        public bool ReadOnly
        {
            get { return _ReadOnly; }
            set { SetProperty(ref _ReadOnly, value); }
        }

        /// <summary>
        /// Not touched by the ValueStatsTeacher setter, so the caller has to flag teacher edits
        /// itself.
        /// </summary>
        private bool _teacherEdited;
        public bool TeacherEdited
        {
            get { return _teacherEdited; }
            set { SetProperty(ref _teacherEdited, value); }
        }

        private string _deviceType;
        public string DeviceType
        {
            get { return _deviceType; }
            set { SetProperty(ref _deviceType, value); }
        }

        private bool _showPlayRespone;
        public bool ShowPlayResponse
        {
            get { return _showPlayRespone; }
            set { SetProperty(ref _showPlayRespone, value); }
        }
        /// <summary>
        /// Every field starts at its default (null text, false flags, zero numbers) until the
        /// caller fills the row.
        /// </summary>
        public SessionResultsParticipantQuestionsAndResponses()
        {
        }
        public void SelectComment()
        {
        }

        #region FVM_VIRTUAL
        /// <summary>
        /// Routes a language change to ChangeStringsLocalization, which has no strings to update in
        /// this row.
        /// </summary>
        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization(false);
        }

        public override void ChangeStringsLocalization(bool silentChange = false)
        {
        }

        public override void HandleChangeToTouchMode(TouchModeMessage msg)
        {
        }

        public override void Close()
        {
        }

        #endregion
    }
}
