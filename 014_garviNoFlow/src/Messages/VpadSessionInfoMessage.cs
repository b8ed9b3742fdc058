/*
 * Carries a vPadId and two flags that mark the session as local or remote.
 */
using garviNo.Cornerstone.Messaging;

namespace garviNo.Flow.Messages
{
    public class VpadSessionInfoMessage : Message
    {
        public string vPadId { get; set; }
        public bool localSession { get; set; }
        public bool remoteSession { get; set; }
    }
}
