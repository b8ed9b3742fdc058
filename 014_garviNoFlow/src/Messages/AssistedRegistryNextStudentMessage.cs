/*
 * Message carrying one FlowStudent in its student auto-property.
 */
using garviNo.Cornerstone.Messaging;
using FlowDomain;

namespace garviNo.Flow.Messages
{
    public class AssistedRegistryNextStudentMessage : Message
    {
        public FlowStudent student { get; set; }
    }
}
