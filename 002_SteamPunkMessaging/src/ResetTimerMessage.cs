/*
 * Message with no payload; receivers act on its type.
 */
#region Using Directives

using garviNo.Cornerstone.Messaging;

#endregion

namespace SteamPunkMessaging
{
    public class ResetTimerMessage : Message
    {
        #region Constructors

        #endregion
    }
}
