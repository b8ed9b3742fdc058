/*
 * Message with no payload; its type alone carries the request.
 */
#region Using Directives

using garviNo.Cornerstone.Messaging;

#endregion

namespace SteamPunkMessaging
{
    public class PowerDownMessage : Message
    {
        #region Constructors

        #endregion
    }
}
