/*
 * Message type with no members of its own beyond those Message supplies.
 */
namespace SteamPunkMessaging
{
    using garviNo.Cornerstone.Messaging;

    public class CourseChangedMessage : Message
    {
    }
}
