using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Messaging;

namespace garviNo.Desktop.Messages
{
    /// <summary>
    /// Message that will be sent to the Constructed Response Server to clear all annotations for a designated student.
    /// </summary>
    public class ConstructedResponseClearAllAnnotationsMessage : Message
    {

        /// <summary>
        /// Sent to the Constructed Response server, not over SignalR; Student is the one whose
        /// annotations are cleared.
        /// </summary>
        public ConstructedResponseClearAllAnnotationsMessage() { }

        public ITeachingSessionStudent Student { get; set; }

    }
}
