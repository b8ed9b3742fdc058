/*
 * Message whose only data of its own is an IsVisible flag.
 */
namespace SteamPunkMessaging
{
    using garviNo.Cornerstone.Messaging;

    public class DisplayOnScreenTimerMessage: Message
    {
        public bool IsVisible { get; set; }
    }
}
