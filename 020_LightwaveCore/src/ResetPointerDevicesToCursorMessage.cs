/*
 * Message with no payload whose type alone is the signal to reset pointer devices to the cursor.
 */
using garviNo.Cornerstone.Messaging;
using garviNo.Device;

namespace Lightwave.Core
{
    public class ResetPointerDevicesToCursorMessage : garviNo.Cornerstone.Messaging.Message
    {
        public ResetPointerDevicesToCursorMessage()
        {

        }
    }
}
