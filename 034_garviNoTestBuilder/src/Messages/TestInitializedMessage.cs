using garviNo.Cornerstone.Messaging;

namespace garviNo.TestBuilder.Messages
{
    /// <summary>
    /// Message sender to indicate that test has been initialized and question and answer editors may be shown
    /// </summary>
    public class TestInitializedMessage : Message
    {
    }
}
