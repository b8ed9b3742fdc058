/*
 * Protobuf contract message selecting one tutorial video, from the enum declared beside it, under
 * field tag 1.
 */
#region Using Directives

using garviNo.Cornerstone.Messaging;
using ProtoBuf;

#endregion

namespace SteamPunkMessaging
{
    /// <summary>
    /// A new message reads GettingStarted, the member with value 0, until VideoToLaunch is set.
    /// </summary>
    public enum TutorialVideo
    {
        GettingStarted,
        GettingToKnowInsight360,
        IntroToTagging,
        CreatingAClass
    }

    [ProtoContract]
    public class LaunchTutorialVideoMessage : Message, IProtoBufSerialization
    {
        #region Constructors

        #endregion

        #region Accessors

        [ProtoMember(1)]
        public TutorialVideo VideoToLaunch { get; set; }

        #endregion
    }
}
