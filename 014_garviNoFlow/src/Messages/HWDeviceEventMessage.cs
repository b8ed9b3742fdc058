/*
 * Message carrying one FlowDevice in the public updatedDevice field.
 */
using garviNo.Cornerstone.Messaging;
using FlowDomain;

namespace garviNo.Flow.Messages 
{
    public class HWDeviceEventMessage : Message
    {
        public FlowDevice updatedDevice;
    }
}
