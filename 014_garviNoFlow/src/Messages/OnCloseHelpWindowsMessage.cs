/*
 * Carries no data; its type alone signals that help windows closed.
 */
using garviNo.Cornerstone.Messaging;

namespace garviNo.Flow.Messages
{
    public class OnCloseHelpWindowsMessage : Message
    {}
}
