namespace garviNo.TestBuilder.Messages
{
    using garviNo.Cornerstone.Messaging;

    /// <summary>
    /// Message sent from one view model to request the closing of the main options window.
    /// </summary>
    public class CloseMainOptionsMessage : Message
    {
    }
}
