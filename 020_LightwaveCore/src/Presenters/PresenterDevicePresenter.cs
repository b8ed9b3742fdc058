/*
 * Tracks whether this device holds the presenter role and keeps its view in step. The role is
 * tri-state: null means not decided, or reset by an offer or a disconnection message. The
 * constructor registers a handler with the application's message router, so presenter-name updates
 * from student devices refresh the view. A language change refreshes the view only while this
 * device is the presenter.
 */
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Messaging;
using garviNo.Device;
using garviNo.Device.DeviceMessages;
using Lightwave.Core.Views;

namespace Lightwave.Core.Presenters
{
    public class PresenterDevicePresenter : PresenterBase
    {
        /// <summary>
        /// The getter reports null as false, but the setter treats null as different from either
        /// value.
        /// </summary>
        private bool? isPresenter;
        private string languageCode = Lightwave.Core.LanguageCode.ENGLISH;

        public PresenterDevicePresenter(IPresenterView view, IDeviceTransceiver deviceMessenger)
            : base(deviceMessenger)
        {
            View = view;
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().AddHandler<StudentDeviceConnectionMessage>(HandleStudentDeviceConnectionMessage);
            languageCode = Lightwave.Core.LanguageCode.ENGLISH;
            ShowAnnotationCursors = true;
        }

        public bool ShowAnnotationCursors { get; set; }

        public IPresenterView View { get; set; }

        public bool IsPresenter
        {
            get
            {
                return isPresenter ?? false;
            }

            set
            {
                if (!isPresenter.HasValue || isPresenter.Value != value)
                {
                    isPresenter = value;
                    // View must be non-null here, or this throws.
                    View.IsPresenter = isPresenter.Value;
                    // isPresenter was assigned just above, so only the true case triggers the
                    // language refresh.
                    if (isPresenter.HasValue && isPresenter.Value)
                    {
                        View.HandleLanguageChanged();
                    }
                }
            }
        }

        public void OfferPresenter()
        {
            View.OfferPresenter();
            // Clearing to null makes the next IsPresenter assignment reach the view even if it
            // repeats the old value; after an offer, setting false still pushes false to the view.
            isPresenter = null;
        }

        public void ShowPresenterDisconnectionMessage()
        {
            View.ShowPresenterDisconnectionMessage();
            isPresenter = null;
        }

        public void HandleStudentDeviceConnectionMessage(StudentDeviceConnectionMessage studentDevConnectionMsg)
        {
            if (studentDevConnectionMsg.ConnectionEventType == StudentDeviceConnectionEventType.PresenterNameUpdate)
            {
                View.HandlePresenterChanged();
            }
        }

        public string LanguageCode
        {
            get
            {
                return languageCode;
            }

            set
            {
                // string.Equals is ordinal and case-sensitive, so "EN" and "en" count as a change.
                if (!languageCode.Equals(value))
                {
                    languageCode = value;
                    if (isPresenter.HasValue && isPresenter.Value)
                    {
                        View.HandleLanguageChanged();
                    }
                }
            }
        } 
    }
}
