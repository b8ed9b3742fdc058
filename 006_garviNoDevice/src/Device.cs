/*
 * Names fixed port numbers for several servers and defines the contract for a manager that
 * registers and unregisters device transceivers and reports when one disconnects.
 */
using garviNo.Device.DeviceMessages;

namespace garviNo.Device
{
    /// <summary>
    /// Backed by ushort, so each value fits the 0 to 65535 port range.
    /// </summary>
    public enum StarfishWellKnownPorts: ushort
    {
        HttpServer = 64250,
        AdvertisementServer = 31009,
        SoftMobiLearnerServer = 65009,
        SoftPulseServer = 65008,
        LightwaveServer = 65007,
        SelfHostHttp = 65010,
    }

    /// <summary>
    /// OnDeviceDisconnected gives listeners the transceiver that dropped.
    /// </summary>
    public interface ISoftDeviceManager
    {
        event System.Action<IDeviceTransceiver> OnDeviceDisconnected;
        void Init();
        void RegisterDevice(IDeviceTransceiver device);
        void UnregisterDevice(IDeviceTransceiver device);

        bool AllowConnections { get; set; }
        string BroadcastName { get; set; }
        bool SoftDevicesConnected { get; }
    }
}
