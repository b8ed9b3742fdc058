/*
 * Message with no payload; its type alone carries the event.
 */
#region Using Directives

using garviNo.Cornerstone.Messaging;

#endregion

namespace SteamPunkMessaging
{
    public class FavoritesChangedMessage : Message
    {
        #region Constructors

        #endregion
    }
}
