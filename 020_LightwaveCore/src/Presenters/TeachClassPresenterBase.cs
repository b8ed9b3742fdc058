namespace Lightwave.Core.Presenters
{
    using garviNo.Device;
    using Lightwave.Core.Views;

    /// <summary>
    /// Exists primarily to contain common members between UngradedTeachClassPresenter
    /// and GradedTeachClassPresenter 
    /// </summary>
    public abstract class TeachClassPresenterBase : PresenterBase
    {
        #region Lifecycle

        /// <summary>
        /// Initializes a new instance of the TeachClassPresenterBase class.
        /// </summary>
        /// <param name="view">Associated view</param>
        /// <param name="deviceMessenger">Device messenger</param>
        protected TeachClassPresenterBase(ITeachClassView view, IDeviceTransceiver deviceMessenger)
            : base(deviceMessenger)
        {
            // The view is kept until Dispose, which clears it.
            this.View = view;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Gets the view
        /// </summary>
        public ITeachClassView View { get; private set; }

        /// <summary>
        /// Starts a normal class
        /// </summary>
        public virtual void StartClass() { }

        /// <summary>
        /// Starts an anonymous class
        /// </summary>
        public virtual void StartAnonymousClass() { }

        /// <summary>
        /// Disposes of class resources
        /// </summary>
        public override void Dispose()
        {
            // The view reference is dropped before the base dispose runs, so View is null by the
            // time any base cleanup executes.
            this.View = null;

            base.Dispose();
        } 

        #endregion
    }
}
