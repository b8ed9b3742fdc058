/*
 * Message carrying two flags: visibility and whether the correct answer is shown.
 */
namespace SteamPunkMessaging
{
    using garviNo.Cornerstone.Messaging;

    public class DisplayOnScreenResponseDistributionMessage: Message
    {
        public bool IsVisible { get; set; }

        public bool ShowCorrectAnswer { get; set; }
    }
}
