namespace garviNo.TestBuilder.Messages
{
    using garviNo.Cornerstone.Messaging;

    /// <summary>
    /// Message sent from one view model to request the closing of the popup.
    /// </summary>
    public class HidePopupMessage : Message
    {
    }
}
