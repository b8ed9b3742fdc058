/*
 * Message carrying a device id, the comment text and an internal id, all as strings.
 */
using garviNo.Cornerstone.Messaging;

namespace garviNo.Flow.Messages
{
    public class CommentReceivedMessage : Message
    {
        public string DeviceId { get; set; }
        public string Comment { get; set; }
        public string InternalId { get; set; }
    }
}
