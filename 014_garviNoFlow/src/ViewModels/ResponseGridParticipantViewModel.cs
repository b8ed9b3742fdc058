/*
 * Wraps one FlowParticipant as a response grid row. Identity is read straight from the
 * participant's Student on each get, while the row keeps its own visibility flag and response
 * status. Visibility is seeded from the participant and status starts at Pending. SetVisible and
 * SetStatus change them and raise the matching property notification.
 */
using FlowDomain;
using Spinnaker.Core;

namespace garviNo.Flow.ViewModels
{
    public class ResponseGridParticipantViewModel : ViewModel
    {
        private bool _isVisible;
        private GridParticipantStatus _status;
        /// <summary>
        /// Public field that the grid view model reads back when it re-evaluates a row's status.
        /// </summary>
        public FlowParticipant Participant;

        public ResponseGridParticipantViewModel(FlowParticipant participant)
        {
            Participant = participant;
            _isVisible = participant.IsVisible;
            _status = GridParticipantStatus.Pending;
        }
        
        public int InternalId
        {
            get
            {
                return Participant.InternalId;
            }
        }
        
        public string StudentId
        {
            get
            {
                return Participant.Student.StudentId;
            }
        }

        public string FirstName
        {
            get
            {
                // Falls back to the student id when the first name is null or empty, e.g.
                // FirstName "" with StudentId "S12" shows "S12"; LastName follows the same rule.
                return string.IsNullOrEmpty(Participant.Student.FirstName) ? Participant.Student.StudentId : Participant.Student.FirstName;
            }
        }

        public string LastName
        {
            get
            {
                return string.IsNullOrEmpty(Participant.Student.LastName) ? Participant.Student.StudentId : Participant.Student.LastName;
            }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set { SetProperty("IsVisible", ref _isVisible, value); }
        }

        public string Status
        {
            get { return _status.ToString(); }
            set
            {
                var status = _status.ToString();
                SetProperty("Status", ref status, value);
            }
        }

        /// <summary>
        /// Writes the field and raises IsVisible even when the value is unchanged.
        /// </summary>
        public void SetVisible(bool value)
        {
            _isVisible = value;
            RaisePropertyChanged("IsVisible");
        }

        public void SetStatus(GridParticipantStatus status)
        {
            _status = status;
            RaisePropertyChanged("Status");
        }

        public GridParticipantStatus GetStatus()
        {
            return _status;
        }

        public enum GridParticipantStatus
        {
            Pending,
            OneResponse,
            MultiResponse
        }
    }
}
