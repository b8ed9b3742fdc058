/*
 * Message carrying one vote: pad id and serial number as strings, the response text and an int
 * battery level.
 */
#region Using Directives

using garviNo.Cornerstone.Messaging;

#endregion

namespace SteamPunkMessaging
{
    public class VoteMessage : Message
    {
        #region Constructors

        #endregion

        #region Accessors

        public string PadId { get; set; }

        public string SerialNumber { get; set; }

        public string Response { get; set; }

        public int BatteryLevel { get; set; }

        #endregion
    }
}
