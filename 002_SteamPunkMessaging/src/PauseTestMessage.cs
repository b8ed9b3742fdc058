/*
 * Message with no payload; its type is the signal to receivers.
 */
#region Using Directives

using garviNo.Cornerstone.Messaging;


#endregion

namespace SteamPunkMessaging
{
    public class PauseTestMessage : Message
    {
        #region Constructors

        #endregion
    }
}
