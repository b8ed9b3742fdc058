/*
 * Message telling the tag scanner which action to take and whether to announce only changes.
 */
#region Using Directives

using garviNo.Cornerstone.Messaging;

#endregion

namespace SteamPunkMessaging
{
    public enum TagScannerAction
    {
        Off,
        All,
        One,
        /// <summary>
        /// Single is an alias of One (2); a new message reads Off, the member with value 0.
        /// </summary>
        Single = One
    }

    public class TagScannerControlMessage : Message
    {
        #region Constructors

        #endregion

        #region Accessors

        public TagScannerAction Action { get; set; }

        public bool OnlyAnnounceChanges { get; set; }

        #endregion
    }
}
