/*
 * Message carrying one error string, which is null until a sender sets it.
 */
#region Using Directives

using garviNo.Cornerstone.Messaging;

#endregion

namespace SteamPunkMessaging
{
    public class DesktopHostFailedMessage : Message
    {
        #region Accessors

        public string ErrorMessage { get; set; }

        #endregion
    }
}
