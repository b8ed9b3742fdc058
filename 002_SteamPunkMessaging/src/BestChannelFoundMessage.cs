/*
 * Message pairing a string identifier with an int channel number; both properties are plain and
 * unvalidated, and start at null and 0.
 */
#region Using Directives

using garviNo.Cornerstone.Messaging;

#endregion

namespace SteamPunkMessaging
{
    public class BestChannelFoundMessage : Message
    {
        #region Constructors

        #endregion

        #region Accessors

        public string UniqueIdentifier { get; set; }

        public int Channel { get; set; }

        #endregion
    }
}
