using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Messaging;
using garviNo.Device;
using static garviNo.Device.ControlMap;
using Lightwave.Core.Views;

namespace Lightwave.Core.Presenters
{
    /// <summary>
    /// Base presenter for all ResultsZonePresenters throughout the infrastructure
    /// </summary>
    public abstract class ResultsZonePresenterBase : PresenterBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ResultsZonePresenterBase"/> class.
        /// </summary>
        /// <param name="view">A representation of the view for this presenter to adjust</param>
        /// <param name="deviceMessenger">needed for communications with devices (student devices)</param>
        protected ResultsZonePresenterBase(IResultsZoneView view, IDeviceTransceiver deviceMessenger)
            : base(deviceMessenger)
        {
            View = view;
        }

        /// <summary>
        /// Replaced on reconnect. This base never clears it.
        /// </summary>
        public IResultsZoneView View { get; set; }

        public bool IsOnScreenResponseDistributionShowing { get; set; }
        
        public bool IsOnScreenResponseDistributionShowingCorrectAnswer { get; set; }

        /// <summary>
        /// Stores the flags only. Subclasses that show the chart override this method.
        /// </summary>
        public virtual void DisplayOnScreenResponseDistributionChart(bool isVisible, bool showCorrectAnswer)
        {
            IsOnScreenResponseDistributionShowing = isVisible;
            IsOnScreenResponseDistributionShowingCorrectAnswer = showCorrectAnswer;
        }

        public virtual void SendActivePageMessage(PageId pageId)
        {
        }

        /// <summary>
        /// subclasses can override this to perform custom reconnect logic
        /// </summary>
        /// <param name="view"></param>
        /// <param name="deviceMessenger"></param>
        public virtual void Reconnect(IResultsZoneView view, IDeviceTransceiver deviceMessenger)
        {
            View = view;
            DeviceMessenger = deviceMessenger;
        }
    }
}
