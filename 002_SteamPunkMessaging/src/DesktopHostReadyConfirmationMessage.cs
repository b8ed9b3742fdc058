#region Using Directives

using garviNo.Cornerstone.Messaging;

#endregion

namespace SteamPunkMessaging
{
    /// <summary>
    /// Reply to a ready message, sent through protobuf serialization like its peers.
    /// </summary>
    public class DesktopHostReadyConfirmationMessage : Message, IProtoBufSerialization
    {
        #region Accessors

        /// <summary>
        /// False leaves the host unconfirmed; the sender decides what follows.
        /// </summary>
        public bool IsConfirmed { get; set; }

        #endregion
    }
}
