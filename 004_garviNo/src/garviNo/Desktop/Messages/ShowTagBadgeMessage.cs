/*
 * Message with a single Show flag and no other data of its own.
 */
using garviNo.Cornerstone.Messaging;

namespace garviNo.Desktop.Messages
{
    public class ShowTagBadgeMessage : Message
    {
        public bool Show { get; set; }
    }
}
