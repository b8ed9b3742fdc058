/*
 * Message carrying one device identifier string, which stays null until the sender assigns it.
 */
using garviNo.Cornerstone.Messaging;

namespace garviNo.Flow
{
    public class ParticipantRegistrationMessage : Message
    {
        public ParticipantRegistrationMessage()
        { }

        public string DeviceId { get; set; }
    }
}
