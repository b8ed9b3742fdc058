#region Using Directives

using garviNo.Cornerstone.Messaging;
using ProtoBuf;

#endregion

namespace SteamPunkMessaging
{
    /// <summary>
    /// Values are sent as numbers, so keep this order.
    /// </summary>
    public enum TutorialVideo
    {
        GettingStarted,
        GettingToKnowInsight360,
        IntroToTagging,
        CreatingAClass
    }

    /// <summary>
    /// Asks for the chosen tutorial video to play.
    /// </summary>
    public class LaunchTutorialVideoMessage : Message, IProtoBufSerialization
    {
        #region Constructors

        #endregion

        #region Accessors

        public TutorialVideo VideoToLaunch { get; set; }

        #endregion
    }
}
