/*
 * Represents one student in an assisted registration list, with name, identifiers and the device
 * the student is paired with. The properties notify through SetProperty, while Matched records a
 * pairing and both notifications in one step.
 */
using Spinnaker.Core;

namespace garviNo.Flow.ViewModels
{
    public class AssistedRegistryStudentViewModel : ViewModel
    {
        private string _firstName;
        private int _internalId;
        private string _lastName;
        private string _studentId;
        private string _deviceId;
        private bool _isMatched;

        public AssistedRegistryStudentViewModel()
        {

        }

        public string FirstName
        {
            get
            {
                return _firstName;
            }
            set
            {
                SetProperty(ref _firstName, value);
            }

        }

        public int InternalId
        {
            get
            {
                return _internalId;
            }
            set
            {
                SetProperty(ref _internalId, value);
            }

        }

        public string LastName
        {
            get
            {
                return _lastName;
            }
            set
            {
                SetProperty(ref _lastName, value);
            }
        }


        public string StudentId
        {
            get
            {
                return _studentId;
            }
            set
            {
                SetProperty(ref _studentId, value);
            }
        }



        public string DeviceId
        {
            get
            {
                return _deviceId;
            }
            set
            {
                SetProperty(ref _deviceId, value);
            }
        }



        public bool IsMatched
        {
            get
            {
                return _isMatched;
            }
            set
            {
                SetProperty(ref _isMatched, value);
            }
        }

        /// <summary>
        /// Marks the student as paired with the given device. Both fields are written before either
        /// event is raised, so a listener reacting to IsMatched already sees the new DeviceId.
        /// </summary>
        public void Matched(string deviceId)
        {
            // Writing the fields directly bypasses SetProperty, so the two notifications below are
            // raised explicitly on every call.
            _isMatched = true;
            _deviceId = deviceId;
            this.RaisePropertyChanged(nameof(this.IsMatched));
            this.RaisePropertyChanged(nameof(this.DeviceId));
        }
    }
}
