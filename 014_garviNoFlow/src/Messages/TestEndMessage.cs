/*
 * Signals a test's end and carries a public ParticipativeMode flag.
 */
using garviNo.Cornerstone.Messaging;

namespace garviNo.Flow.Messages
{
    public class TestEndMessage : Message
    {
        public bool ParticipativeMode;
    }
}
