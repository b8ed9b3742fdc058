/*
 * Carries no data; receiving it through the router is the whole request.
 */
namespace garviNo.TestBuilder.Messages
{
    using garviNo.Cornerstone.Messaging;

    public class ValidateQuestionsMessage : Message
    {
    }
}
