using garviNo.Cornerstone.Messaging;

namespace garviNo.TestBuilder.Messages
{
    
    /// <summary>
    /// Message sent to refresh the title.
    /// </summary>
    public class RefreshTBTitleMessage : Message
    {
    }
}
