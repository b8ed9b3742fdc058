using garviNo.Device;
using Lightwave.Core.Views;

namespace Lightwave.Core.Presenters
{
    /// <summary>
    /// Base presenter for all EndClassPresenters throughout the infrastructure
    /// </summary>
    public abstract class EndClassPresenterBase : PresenterBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EndClassPresenterBase"/> class.
        /// </summary>
        /// <param name="view">A representation of the view for this presenter to adjust</param>
        /// <param name="deviceMessenger">needed for communications with devices (student devices)</param>
        protected EndClassPresenterBase(IEndClassView view, IDeviceTransceiver deviceMessenger)
            : base(deviceMessenger)
        {
            // The view is released by Deactivate, so abstract members must not be used after
            // Deactivate.
            View = view;
        }

        public IEndClassView View { get; set; }

        /// <summary>
        /// End the class
        /// </summary>
        public abstract void EndClass();

        /// <summary>
        /// Shows the session control panel in case the user wants to decline ending the class
        /// </summary>
        public abstract void ShowSessionControlPanel();

        /// <summary>
        /// The messenger is cleared first, then the view.
        /// </summary>
        public override void Deactivate()
        {
            base.Deactivate();

            View = null;
        }

        public override void Dispose()
        {
            // Dispose goes through Deactivate, so disposing also releases the view and messenger.
            Deactivate();

            base.Dispose();
        }
    }
}
