/*
 * Message whose only data of its own is the IsVisible flag.
 */
namespace garviNo.Desktop.Messages
{
    using Cornerstone.Messaging;

    public class ToggleScreenSorterMessage : Message
    {
        public bool IsVisible { get; set; }
    }
}
