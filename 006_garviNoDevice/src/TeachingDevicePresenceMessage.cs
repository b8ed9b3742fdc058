/*
 * Carries a presence change for one device id, and has no packet serialization of its own.
 */
using garviNo.Cornerstone.Messaging;

namespace garviNo.Device
{
    public class TeachingDevicePresenceMessage : Message
    {
        public TeachingDevicePresenceMessage() { }

        public PresenceChange Change { get; set; }
        public uint DeviceId { get; set; }
    }
}
