/*
 * Message type with no data of its own beyond Message.
 */
namespace garviNo.Desktop.Messages
{
    using Cornerstone.Messaging;

    public class ToggleCurtainMessage : Message
    {
    }
}
