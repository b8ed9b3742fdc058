/*
 * Message carrying an upgrade command plus related values: joined pad count, update percentage, a
 * connection flag, channel, identifier, device subtype, firmware version and a DM flag.
 */
#region Using Directives

using garviNo.Cornerstone.Messaging;

#endregion

namespace SteamPunkMessaging
{
    public class UpgradeSessionMessage : Message
    {
        #region Accessors

        public UpgradeCommand Command { get; set; }

        public int TotalResponsePadsJoined { get; set; }

        public double UpdatePercentComplete { get; set; }

        public bool IsConnected { get; set; }

        /// <summary>
        /// A string here, unlike the int channel in BestChannelFoundMessage.
        /// </summary>
        public string Channel { get; set; }

        public string UniqueIdentifier { get; set; }

        public string DeviceSubType { get; set; }

        public string FirmwareVersion { get; set; }

        public bool IsDMPresent { get; set; }

        #endregion

        /// <summary>
        /// The 28 members are numbered 0 to 27 in order, and many come in threes, such as
        /// PrepareSrsReceiver, PreparingSrsReceiver and PreparingSrsReceiverComplete. Inserting a
        /// member shifts every later value, and a new message reads EnableDM.
        /// </summary>
        public enum UpgradeCommand
        {
            EnableDM,
            DisableDM,
            CheckConnectedSrsReceiver,
            UpdateTotalJoins,
            StartClass,
            EndClass,
            UpgradeResponsePads,
            UpgradingResponsePads,
            UpgradingResponsePadsComplete,
            PrepareSrsReceiver,
            PreparingSrsReceiver,
            PreparingSrsReceiverComplete,
            ResetSrsReceiver,
            ResettingSrsReceiver,
            ResettingSrsReceiverComplete,
            CheckConnectedMobiViewDevices,
            PrepareMobiRF,
            PreparingMobiRF,
            PreparingMobiRFComplete,
            UpdateMobiView,
            UpdatingMobiView,
            UpdatingMobiViewComplete,
            UpgradeMobiView,
            UpgradingMobiView,
            UpgradingMobiViewComplete,
            DeviceStatus,
            UpgradeFailed,
            IsDMPresent,
        }
    }
}
