namespace garviNo.TestBuilder.Messages
{
    using garviNo.Cornerstone.Messaging;

    /// <summary>
    /// Message sent from one view model to indicate that test questions collection has been modified.
    /// </summary>
    public class TestQuestionsChangedMessage : Message
    {
    }
}
