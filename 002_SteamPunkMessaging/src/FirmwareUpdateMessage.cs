/*
 * Message reporting firmware state, tagged by MessageType, with lists of device names and
 * wired-connection flags, download and update percentages, a text and several flags.
 */
#region Using Directives

using System.Collections.Generic;
using garviNo.Cornerstone.Messaging;

#endregion

namespace SteamPunkMessaging
{
    public class FirmwareUpdateMessage : Message
    {
        #region Enums

        /// <summary>
        /// Members are numbered from 0 in order, so inserting one shifts every later value; a new
        /// message reads FirmwareAvailable.
        /// </summary>
        public enum FirmwareMessageType
        {
            FirmwareAvailable,
            FirmwareDownloading,
            FirmwareUpdating,
            FirmwareUpdated,
            DownloadFailed,
            UpdateFailed,
            RequestUpdate,
            RequestUpdateHandset,
            IsDMPresent,
            UpdateFailedNeedRestart
        }

        #endregion

        #region Constructors

        #endregion

        #region Accessors

        public FirmwareMessageType MessageType { get; set; }

        /// <summary>
        /// Neither list is created here, so both read null until a sender assigns them.
        /// </summary>
        public List<string> DeviceNames { get; set; }

        public List<bool> WiredConnection { get; set; }

        public double DownloadPercentComplete { get; set; }

        public double UpdatePercentComplete { get; set; }

        public string MessageText { get; set; }

        public bool IsAdditive { get; set; }

        public bool IsDMPresent { get; set; }

        public bool Is704PIDBootloader { get; set; }

        #endregion
    }
}
