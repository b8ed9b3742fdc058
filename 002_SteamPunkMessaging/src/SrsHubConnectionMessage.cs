/*
 * Message with one connection flag, which is false on a new instance until set.
 */
#region Using Directives

using garviNo.Cornerstone.Messaging;

#endregion

namespace SteamPunkMessaging
{
    public class SrsHubConnectionMessage : Message
    {
        #region Constructors

        #endregion

        #region Accessors

        public bool IsConnected { get; set; }

        #endregion
    }
}
