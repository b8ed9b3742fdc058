/*
 * Carries an XML string together with the name of a window.
 */
using garviNo.Cornerstone.Messaging;

namespace garviNo.Flow.Messages
{
    public class ReviewSessionStatusMessage : Message
    {
        public string xml { get; set; }

        public string nameWindow { get; set; }
    }
}
