/*
 * Message carrying a remaining-time count in the public secondsLeft field.
 */
using garviNo.Cornerstone.Messaging;

namespace garviNo.Flow.Messages {
    public class AssistedRegistryTickMessage : Message    {
        public int secondsLeft;
    }
}
