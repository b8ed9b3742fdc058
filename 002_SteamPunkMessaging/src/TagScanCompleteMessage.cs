/*
 * Message carrying scanned tags and a HasChanged flag.
 */
#region Using Directives

using garviNo.Cornerstone.Messaging;
using garviNo.TagBase;

#endregion

namespace SteamPunkMessaging
{
    public class TagScanCompleteMessage : Message
    {
        #region Constructors

        /// <summary>
        /// Leaves Tags null; only the array constructor fills it, and neither constructor sets
        /// HasChanged.
        /// </summary>
        public TagScanCompleteMessage()
        {
        }

        public TagScanCompleteMessage(TagInfo[] tags)
        {
            // Stores the caller's array reference, so later changes to that array show through
            // this message.
            Tags = tags;
        }

        #endregion

        #region Accessors

        public TagInfo[] Tags { get; set; }

        public bool HasChanged { get; set; }

        #endregion
    }
}
