/*
 * Message with no payload; its type is the whole request.
 */
#region Using Directives

using garviNo.Cornerstone.Messaging;

#endregion

namespace SteamPunkMessaging
{
    public class ReleaseMouseMessage : Message
    {
        #region Constructors

        #endregion
    }
}
