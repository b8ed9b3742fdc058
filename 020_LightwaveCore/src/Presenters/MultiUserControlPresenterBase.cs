/*
 * Abstract base for presenters of the multi-user control view: it holds the view and the device
 * messenger, passes the connected student device count through to the view, and offers empty
 * virtual toggle hooks per region for subclasses. Deactivate clears the messenger in the base and
 * then the view, and Dispose runs Deactivate before the base dispose.
 */
using garviNo.Device;
using Lightwave.Core.Views;

namespace Lightwave.Core.Presenters
{
    public abstract class MultiUserControlPresenterBase : PresenterBase
    {
        /// <summary>
        /// Leaves View and DeviceMessenger null until a caller assigns them.
        /// </summary>
        public MultiUserControlPresenterBase()
        {
        }

        protected MultiUserControlPresenterBase(IMultiUserControlView view, IDeviceTransceiver deviceMessenger)
            : base(deviceMessenger)
        {
            View = view;
            DeviceMessenger = deviceMessenger;
        }

        public abstract MultiUserMode MultiUserMode { get; set; }

        public virtual bool UseFixedBackground { get; set; }

        public IMultiUserControlView View { get; set; }

        /// <summary>
        /// Write-only, and the value is not stored here; while View is null, for example after
        /// Deactivate, the count is dropped.
        /// </summary>
        public int NumberOfConnectedStudentDevices
        {
            set
            {
                if (View != null)
                {
                    View.NumberOfConnectedStudentDevices = value;
                }
            }
        }

        public virtual void ToggleDeviceLock(MultiUserRegions multiUserRegion)
        {
        }

        public virtual void ToggleDeviceVisible(MultiUserRegions multiUserRegion)
        {
        }

        public virtual void ToggleDeviceZoom(MultiUserRegions multiUserRegion)
        {
        }

        public virtual bool LockAllDevices { get; set; }

        public override void Dispose()
        {
            // Deactivate runs first, so the messenger and view references are already cleared when
            // the base dispose runs.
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
