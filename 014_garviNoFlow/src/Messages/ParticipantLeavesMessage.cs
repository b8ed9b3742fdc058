/*
 * Identifies a leaving participant only by its device id and FlowDeviceType.
 */
using garviNo.Cornerstone.Messaging;
using FlowDomain;

namespace garviNo.Flow.Messages
{
    public class ParticipantLeavesMessage : Message
    {
        public string DeviceId { get; set; }
        public FlowDeviceType DeviceType { get; set; }
    }
}
