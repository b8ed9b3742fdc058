/*
 * Declares registering and removing IDeviceTransceiver devices, plus a read-only mouse-use flag.
 */
namespace garviNo.Desktop
{
    using Device;

    public interface IRemoteVideoStreamController
    {
        void RegisterDevice(IDeviceTransceiver device);
        void RemoveDevice(IDeviceTransceiver device);
        bool IsPresenterUsingMouse { get; }
    }
}
