/*
 * Carries the FlowTestDefinition of the test being started.
 */
using garviNo.Cornerstone.Messaging;
using FlowDomain;

namespace garviNo.Flow.Messages
{
    public class TestStartMessage : Message
    {
        public FlowTestDefinition test { get; set; }
    }
}
