using garviNo.Cornerstone.Messaging;

namespace Lightwave.Core
{
    /// <summary>
    /// Used to alert applications when a PresenterDevice is disconnecting
    /// </summary>
    public class PresenterDeviceDisconnectingMessage : Message
    {
        /// <summary>
        /// Indicates the DeviceId that is disconnecting
        /// </summary>
        public uint DeviceId { get; set; }

        public PresenterDeviceDisconnectingMessage() { }
    }
}
