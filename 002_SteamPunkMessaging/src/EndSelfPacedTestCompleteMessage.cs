/*
 * Message with no payload of its own; only its type is the signal.
 */
#region Using Directives

using garviNo.Cornerstone.Messaging;

#endregion

namespace SteamPunkMessaging
{
    public class EndSelfPacedTestCompleteMessage : Message
    {
        #region Constructors

        #endregion
    }
}
