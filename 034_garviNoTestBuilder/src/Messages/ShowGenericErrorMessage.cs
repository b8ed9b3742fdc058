/*
 * Carries one FlowErrorCodes value, set by the constructor, through the message router.
 */
using garviNo.Cornerstone.Messaging;
using FlowDomain;

namespace garviNo.TestBuilder.Messages
{
    public class ShowGenericErrorMessage : Message
    {
        public FlowErrorCodes errorCode;

        public ShowGenericErrorMessage(FlowErrorCodes error)
        {
            this.errorCode = error;
        }
    }
}
