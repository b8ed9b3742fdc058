/*
 * Backs a grading popup for one student response. It holds the popup position, localized labels,
 * the student's comment and the teacher's grade and comment. GradeTeacher accepts only text that
 * parses as a number in the current culture. SaveEvaluation caps the grade at QuestionValue,
 * writes the grade and comment into resp, announces the update through the message router and
 * reports device and student ids to an optional callback. CancelEvaluation either restores the
 * shown values from resp or hands off entirely to its own callback.
 */
using System;
using System.Globalization;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Flow.Messages;
using FlowDomain;
using Spinnaker.Core;
using garviNo.FlowUtils.messages;

namespace garviNo.Flow.ViewModels
{
    public class TeacherCommentViewModel : FlowViewModel
    {
        /// <summary>
        /// The response being graded. It must be set before SaveEvaluation, or before
        /// CancelEvaluation without a callback, because both read it.
        /// </summary>
        public FlowResponse resp;
        /// <summary>
        /// Set true after a successful save or a cancel without a callback; nothing in this class
        /// sets it back to false.
        /// </summary>
        public bool close = false;

        public TeacherCommentViewModel()
        {
            // Fills the labels during construction, so they exist before the first language
            // change.
            ChangeStringsLocalization();
        }

        private string _top;
        public string Top
        {
            get { return _top; }
            set
            {
                SetProperty("Top", ref _top, value);
            }
        }

        private string _left;
        public string Left
        {
            get { return _left; }
            set
            {
                SetProperty("Left", ref _left, value);
            }
        }

        private bool _constructed;
        public bool Constructed
        {
            get { return _constructed; }
            set
            {
                SetProperty("Constructed", ref _constructed, value);
            }
        }

        private bool _Selected;
        public bool Selected
        {
            get { return _Selected; }
            set
            {
                SetProperty("Selected", ref _Selected, value);
            }
        }

        private double _QuestionValue;
        public double QuestionValue
        {
            get { return _QuestionValue; }
            set
            {
                SetProperty("QuestionValue", ref _QuestionValue, value);
            }
        }

        private string _GradeTeacher;
        public string GradeTeacher
        {
            get { return _GradeTeacher; }
            set
            {
                double val = 0;
                // NumberStyles.Any also accepts signs, group separators and currency symbols, so
                // in a culture that groups digits with commas "1,000" parses to 1000.
                if (string.IsNullOrEmpty(value) ||
                    double.TryParse(value, NumberStyles.Any, 
                                    CultureInfo.CurrentCulture, out val) == false)
                {
                    // On rejection the current grade is passed back through SetProperty, the
                    // stored field keeps its old value, and an ArgumentException with a localized
                    // message is thrown.
                    SetProperty("GradeTeacher", ref value, _GradeTeacher);
                    throw new ArgumentException(rm.GetString("tc_comment_error_val"));
                }
                // Stores the parsed number's own text, so input is normalized, e.g. "1,000" is
                // kept as "1000".
                _GradeTeacher = val.ToString();
                SetProperty("GradeTeacher", ref value, _GradeTeacher);
            }
        }

        private string _TeacherComment;
        public string TeacherComment
        {
            get { return _TeacherComment; }
            set
            {
                SetProperty("TeacherComment", ref _TeacherComment, value);
            }
        }
        
        private string _SaveText;
        public string SaveText
        {
            get { return _SaveText; }
            set
            {
                SetProperty("SaveText", ref _SaveText, value);
            }
        }

        private string _CancelText;
        public string CancelText
        {
            get { return _CancelText; }
            set
            {
                SetProperty("CancelText", ref _CancelText, value);
            }
        }

        private string _CommentText;
        public string CommentText
        {
            get { return _CommentText; }
            set
            {
                SetProperty("CommentText", ref _CommentText, value);
            }
        }

        private string _gradeText;
        public string gradeText
        {
            get { return _gradeText; }
            set
            {
                SetProperty("gradeText", ref _gradeText, value);
            }
        }

        private string _gradeTextTeacher;
        public string gradeTextTeacher
        {
            get { return _gradeTextTeacher; }
            set
            {
                SetProperty("gradeTextTeacher", ref _gradeTextTeacher, value);
            }
        }

        private string _gradeTextNota;
        public string gradeTextNota
        {
            get { return _gradeTextNota; }
            set
            {
                SetProperty("gradeTextNota", ref _gradeTextNota, value);
            }
        }

        private string _CommentStText;
        public string CommentStText
        {
            get { return _CommentStText; }
            set
            {
                SetProperty("CommentStText", ref _CommentStText, value);
            }
        }

        private string _StudentComment;
        public string StudentComment
        {
            get { return _StudentComment; }
            set
            {
                SetProperty("StudentComment", ref _StudentComment, value);
            }
        }

        private bool _readOnly;
        public bool ReadOnly
        {
            get { return _readOnly; }
            set
            {
                SetProperty("ReadOnly", ref _readOnly, value);
            }
        }
        
        public Action<string, string> SaveEvaluationCallback { get; set; }
        
        public void SaveEvaluation()
        {
            double grade = 0;
            // If the grade fails to parse, nothing is written to resp and close stays unchanged,
            // but the update message and the callback below still run.
            if (double.TryParse(GradeTeacher, NumberStyles.Any, CultureInfo.CurrentCulture, out grade) == true)
            {
                // Caps grades above the range, e.g. with QuestionValue 10 an entry of 12 is stored
                // and sent as 10; only the upper bound is enforced.
                if (grade > this.QuestionValue)
                {
                    GradeTeacher = this.QuestionValue.ToString();
                    grade = this.QuestionValue;
                }
                resp.CorrectTeacherResponse(grade);

                resp.TeacherComment = TeacherComment;

                Selected = false;
                close = true;
            }

            // The response's student must be a FlowParticipant or the cast throws; its device id
            // identifies the update for both the router message and the callback.
            FlowParticipant flowParticipant = (FlowParticipant)resp.TeachingSessionStudent;
            
            messageRouter.HandleMessage(new QuestionUpdateTeacherCorrectAndStudentCommentMessage() { DeviceId = flowParticipant.FlowDevice.DeviceId });

            if (SaveEvaluationCallback != null)
                SaveEvaluationCallback((flowParticipant.FlowDevice.DeviceId), (flowParticipant.getStudent().StudentId));
        }

        public Action CancelEvaluationCallback { get; set; }

        public void CancelEvaluation()
        {                        
            // Without a callback, cancel drops the edits by reloading the grade and comment saved
            // on resp; with one, the callback alone decides and nothing here changes.
            if (CancelEvaluationCallback == null)
            {
                GradeTeacher = resp.TeacherValue.ToString();
                TeacherComment = resp.TeacherComment;
                Selected = false;
                close = true;
            }
            else
            {
                CancelEvaluationCallback();
            }
        }

        /// <summary>
        /// Raises change notifications for four properties without changing them, so bound views
        /// read their current values again.
        /// </summary>
        public void RefreshValues()
        {
            RaisePropertyChanged("GradeTeacher");
            RaisePropertyChanged("StudentComment");
            RaisePropertyChanged("TeacherComment");
            RaisePropertyChanged("ReadOnly");

        }
        
        public override void HandleChangeLanguageMessage (ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization();
        }
        public override void ChangeStringsLocalization(bool silentChange = false)
        {
            SaveText   = rm.GetString("tcvm_b_save");
            CancelText = rm.GetString("tcvm_b_cancel");
            gradeText  = rm.GetString("tcvm_l_score");
            CommentText = rm.GetString("tcvm_l_comment");
            gradeTextTeacher = rm.GetString("tcvm_l_grade");
            CommentStText = rm.GetString("export_student_comment");
        }
        
        public override void HandleChangeToTouchMode(TouchModeMessage msg)
        {
        }
        
        public override void Close()
        {
        }
    }
}
