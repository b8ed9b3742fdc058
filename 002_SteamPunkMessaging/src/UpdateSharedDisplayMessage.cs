/*
 * Message with one RedrawDisplay flag, which is false unless a sender sets it.
 */
#region Using Directives

using garviNo.Cornerstone.Messaging;

#endregion

namespace SteamPunkMessaging
{
    public class UpdateSharedDisplayMessage : Message
    {
        #region Constructors

        #endregion

        #region Accessors

        public bool RedrawDisplay { get; set; }

        #endregion
    }
}
