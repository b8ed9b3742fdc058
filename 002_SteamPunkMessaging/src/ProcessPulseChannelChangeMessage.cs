/*
 * Message carrying a channel number, a find-best flag and a string identifier.
 */
#region Using Directives

using garviNo.Cornerstone.Messaging;

#endregion

namespace SteamPunkMessaging
{
    public class ProcessPulseChannelChangeMessage : Message
    {
        #region Constructors

        /// <summary>
        /// Defaults to channel 21 with FindBestChannel off, and uses an empty string rather than
        /// null for UniqueIdentifier.
        /// </summary>
        public ProcessPulseChannelChangeMessage()
        {
            UniqueIdentifier = string.Empty;
            FindBestChannel = false;
            ChannelNumber = 21;
        }

        /// <summary>
        /// Takes the values as given; a null identifier or an out-of-range channel passes through
        /// unchecked.
        /// </summary>
        public ProcessPulseChannelChangeMessage(bool findBest, int chanNum, string uniqueIdentifier)
        {
            UniqueIdentifier = uniqueIdentifier;
            FindBestChannel = findBest;
            ChannelNumber = chanNum;
        }

        #endregion

        #region Accessors

        public bool FindBestChannel { get; set; }

        public int ChannelNumber { get; set; }

        public string UniqueIdentifier { get; set; }

        #endregion
    }
}
