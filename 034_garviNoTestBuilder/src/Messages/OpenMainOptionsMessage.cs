namespace garviNo.TestBuilder.Messages
{
    using garviNo.Cornerstone.Messaging;

    /// <summary>
    /// Message sent from one view model to request the opening of the main options window.
    /// </summary>
    public class OpenMainOptionsMessage : Message
    {
    }
}
