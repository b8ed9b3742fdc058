/*
 * A data-free message; its arrival through the router is the whole signal.
 */
using garviNo.Cornerstone.Messaging;
using garviNo.FlowUtils;

namespace garviNo.TestBuilder.Messages
{
    public class TestDefLoadedMessage : Message
    {
        public TestDefLoadedMessage()
            : base()
        {

        }
    }
}
