/*
 * Message built around one FlowResponse, which the constructor requires and stores in
 * updatedResponse; the Message base type is named in full.
 */
using FlowDomain;

namespace garviNo.Flow.Messages
{
    public class FlowResponseUpdatedMessage : garviNo.Cornerstone.Messaging.Message
    {
        public FlowResponse updatedResponse;

        public FlowResponseUpdatedMessage(FlowResponse response)
        {
            updatedResponse = response;
        }
    }
}
