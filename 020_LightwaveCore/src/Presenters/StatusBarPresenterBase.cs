using garviNo.Device;
using Lightwave.Core.Views;

namespace Lightwave.Core.Presenters
{
    /// <summary>
    /// Base presenter for all StatusBarssPresenters throughout the infrastructure
    /// </summary>
    public abstract class StatusBarPresenterBase : PresenterBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StatusBarPresenterBase"/> class.
        /// </summary>
        /// <param name="view">A representation of the view for this presenter to adjust</param>
        /// <param name="deviceMessenger">needed for communications with devices (student devices)</param>
        public StatusBarPresenterBase(IStatusBarView view, IDeviceTransceiver deviceMessenger)
            : base(deviceMessenger)
        {
            // Released by Deactivate, the same as in the other presenter bases.
            View = view;
        }

        public IStatusBarView View { get; set; }

        /// <summary>
        /// Dispose runs Deactivate first, which releases the messenger and then the view.
        /// </summary>
        public override void Dispose()
        {
            Deactivate();

            base.Dispose();
        }

        public override void Deactivate()
        {
            base.Deactivate();

            View = null;
        }
    }
}
