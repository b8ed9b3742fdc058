/*
 * Holds one participant's row of per-question statistics: identity, device, response, timing,
 * comments and flags. Almost every member is a plain auto-property. The exception is
 * ValueStatsTeacher, which only accepts text that parses as a number and stores it re-formatted.
 */
using System;
using System.Globalization;

namespace garviNo.Flow.ViewModels
{
    public class QuestionStatisticsParticipantData
    {
        private string _valueTeacher;

        public QuestionStatisticsParticipantData()
        {
        }

        /// <summary>
        /// Created once for the type and used only to fetch the localized message thrown by
        /// ValueStatsTeacher.
        /// </summary>
        private static System.Resources.ResourceManager rm = new System.Resources.ResourceManager("garviNo.Flow.Locale.lstrings", System.Reflection.Assembly.Load("FlowBase"));


        public int Number { get; set; }
        public int InternalIdQues { get; set; }

        public string ValueValidationError { get; set; }
        
        public string StudentId { get; set; }
        public string FirstName { get; set; }
        public string TimeToResponse { get; set; }
        public string LastName { get; set; }
        public string DeviceId { get; set; }
        public string Response { get; set; }
        public string ValueStats { get; set; }
        public string ValueStatsTeacher {
            get
            {
                return _valueTeacher;
            }
            // Null, empty or non-numeric input throws before the field is touched, so the previous
            // value survives a rejected edit.
            set
            {
                double currentVal;
                // NumberStyles.Any also accepts currency symbols, group separators and parentheses
                // for negatives. The current culture is used both to parse and to re-format, so
                // input "007" is stored as "7".
                if (String.IsNullOrEmpty(value) || !(Double.TryParse(value, NumberStyles.Any, CultureInfo.CurrentCulture, out currentVal))) 
                {
                    throw new ArgumentException(rm.GetString("qs_participant_error_val")); 
                }
                _valueTeacher = currentVal.ToString();

            }
        }
        public bool IsCorrect { get; set; }
        public bool TeacherEdited { get; set; }
        public string Constructed { get; set; }
        public double QuestionValue { get; set; }
        public string StudentComment { get; set; }
        public string TeacherComment { get; set; }
        public string DeviceType { get; set; }
        public bool Visible { get; set; }
        public bool ShowPlay { get; set; }
    }
}
