using System;
using garviNo.Device;

namespace Lightwave.Core.Presenters
{
    /// <summary>
    /// Base presenter for all Presenters throughout the infrastructure
    /// </summary>
    public abstract class PresenterBase : IDisposable
    {
        protected PresenterBase()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PresenterBase"/> class.
        /// </summary>
        /// <param name="deviceMessenger">needed for communications with devices (student devices)</param>
        protected PresenterBase(IDeviceTransceiver deviceMessenger)
        {
            // The messenger may be replaced later through the setter and is set to null by
            // Deactivate.
            DeviceMessenger = deviceMessenger;
        }

        public IDeviceTransceiver DeviceMessenger { get; set; }

        public virtual void Activate()
        {
        }

        /// <summary>
        /// Subclass overrides call this first and then release their own view.
        /// </summary>
        public virtual void Deactivate()
        {
            // After Deactivate the messenger is null. Subclasses must not send device messages
            // until it is set again.
            DeviceMessenger = null;
        }

        public virtual void Dispose()
        {
        }
    }
}
