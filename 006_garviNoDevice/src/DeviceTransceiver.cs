/*
 * Declares a transceiver's connection states, the contract for sending, handling and disconnecting
 * device messages with an error event, and a two-value presence change.
 */
using garviNo.Device.DeviceMessages;

namespace garviNo.Device
{
    public enum ConnectionStatus
    {
        NotConnected,
        ConnectedUSB,
        ConnectedRF,
        Connected,
        NA,
        /// <summary>
        /// Disconnected is an alias with the same value 0 as NotConnected. A switch can list only
        /// one of them, because duplicate case labels do not compile.
        /// </summary>
        Disconnected = NotConnected
    }

    public interface IDeviceTransceiver
    {
        event DeviceMessenger.CommunicationErrorHandler OnCommunicationError;

        uint DeviceId { get; }
        void Disconnect();
        /// <summary>
        /// Receives the source transceiver along with the message, so one handler can tell which
        /// device sent it.
        /// </summary>
        bool HandleMessage(IDeviceTransceiver source, IDeviceMessage message);
        bool IsConnected { get; }
        bool SendMessage(IDeviceMessage message);
        bool CanShowPrompts { get; }
    }

    public enum PresenceChange
    {
        Connected,
        Disconnected
    }
}
