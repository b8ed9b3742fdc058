#region Using Directives

using garviNo.Cornerstone.Messaging;
using ProtoBuf;

#endregion

namespace SteamPunkMessaging
{
    /// <summary>
    /// Announces that the desktop host is up, with the paths and versions it runs with.
    /// </summary>
    public class DesktopHostReadyMessage : Message, IProtoBufSerialization
    {
        #region Accessors

        public string DefaultDataPath { get; set; }
        public string DnsName { get; set; }
        public string Version { get; set; }
        public string ExamViewVersion { get; set; }
        public string LogPath { get; set; }
        /// <summary>
        /// When true, channel pickers may offer channels beyond the normal range.
        /// </summary>
        public bool EnableExpandedChannelRange { get; set; }

        #endregion
    }
}
