/*
 * Carries a single XML string as its only piece of data.
 */
using garviNo.Cornerstone.Messaging;

namespace garviNo.Flow.Messages
{
    public class SaveWindowsPreferencesSizeMessage : Message
    {
        public string xml { get; set; }
    }
}
