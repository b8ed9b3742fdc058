/*
 * Message with no payload, internal to its assembly because no access modifier is given.
 */
using garviNo.Cornerstone.Messaging;

namespace garviNo.Flow.Messages
{
    class AssistedRegistryAutomaticStartMessage : Message
    {
    }
}
