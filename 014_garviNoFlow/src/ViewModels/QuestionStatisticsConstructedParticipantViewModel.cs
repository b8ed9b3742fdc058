/*
 * Represents one participant row in a question statistics view, with ids, name, status and
 * selection exposed as bindable properties. Setting ParticipantSelected logs an error when
 * DeviceId is null or empty but still stores the value.
 */
using Spinnaker.Core;
using garviNo.Flow.Services;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Utility;
using FlowDomain;

namespace garviNo.Flow.ViewModels
{
    public class QuestionStatisticsConstructedParticipantViewModel : ViewModel
    {
        /// <summary>
        /// Static, so it is resolved once when the type initialises and shared by every row.
        /// </summary>
        public static IMessageRouter messageRouter = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
        private static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(QuestionStatisticsConstructedParticipantViewModel));
        
        private string _studentId;
        public string StudentId
        {
            get { return _studentId; }
            set { SetProperty(ref _studentId, value); }
        }

        private string _deviceId;
        public string DeviceId
        {
            get { return _deviceId; }
            set { SetProperty(ref _deviceId, value); }
        }
        
        /// <summary>
        /// Writes the backing field directly and raises the notification by hand. Clearing
        /// therefore skips the DeviceId check in the setter.
        /// </summary>
        public void clearSelection()
        {
            _participantSelected = false;
            RaisePropertyChanged("ParticipantSelected");
        }

        private bool _participantSelected;
        public bool ParticipantSelected
        {
            get { return _participantSelected; }
            set
            {
                if (string.IsNullOrEmpty(DeviceId))
                {
                    log.Error("DeviceId cannot be null!");
                }
                SetProperty(ref _participantSelected, value);
            }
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


        private FlowParticipantStatus _status;
        public FlowParticipantStatus Status
        {
            get { return _status; }
            set { SetProperty(ref _status, value); }
        }
        private bool _NotIsVpad2;
        public bool NotIsVpad2
        {
            get { return _NotIsVpad2; }
            set { SetProperty(ref _NotIsVpad2, value); }
        }
    }
}
