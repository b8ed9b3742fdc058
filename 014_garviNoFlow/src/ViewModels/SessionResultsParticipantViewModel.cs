/*
 * Bindable row for one participant in the session results: selection flag, row number, student id,
 * names, device id and completion text. It has no logic of its own. Every setter routes through
 * SetProperty, so a bound view updates when a value changes. All fields start at their defaults
 * because the constructor is empty.
 */
using Spinnaker.Core;

namespace garviNo.Flow.ViewModels
{
    public class SessionResultsParticipantViewModel : ViewModel
    {
        private bool _participantSelected;
        /// <summary>
        /// Plain data; nothing in this class assigns it or keeps it unique across rows.
        /// </summary>
        private int _number;
        private string _studentId;
        private string _firstName;
        private string _lastName;
        private string _deviceId;
        private string _percentCompleted;

        public SessionResultsParticipantViewModel()
        {
            
        }

        public bool ParticipantSelected
        {
            get { return _participantSelected; }
            set
            {
                SetProperty("ParticipantSelected", ref _participantSelected, value);
            }
        }
        public int Number
        {
            get { return _number; }
            set
            {
                SetProperty("Number", ref _number, value);
            }
        }
        public string StudentId
        {
            get { return _studentId; }
            set
            {
                SetProperty("StudentId", ref _studentId, value);
            }
        }
        public string FirstName
        {
            get { return _firstName; }
            set
            {
                SetProperty("FirstName", ref _firstName, value);
            }
        }
        public string LastName
        {
            get { return _lastName; }
            set
            {
                SetProperty("LastName", ref _lastName, value);
            }
        }
        public string DeviceId
        {
            get { return _deviceId; }
            set
            {
                SetProperty("DeviceId", ref _deviceId, value);
            }
        }
        /// <summary>
        /// Held as text, so any percent sign or rounding is up to the code that sets it.
        /// </summary>
        public string PercentCompleted
        {
            get { return _percentCompleted; }
            set
            {
                SetProperty("PercentCompleted", ref _percentCompleted, value);
            }
        }
    }
}
