/*
 * Protobuf contract message announcing host details: data and log paths, a DNS name, two version
 * strings and a flag for the expanded channel range.
 */
#region Using Directives

using garviNo.Cornerstone.Messaging;
using ProtoBuf;

#endregion

namespace SteamPunkMessaging
{
    [ProtoContract]
    public class DesktopHostReadyMessage : Message, IProtoBufSerialization
    {
        #region Accessors

        /// <summary>
        /// Tags 1 to 6 identify the fields on the wire; renumbering or reusing one breaks reading
        /// data written with the old numbers.
        /// </summary>
        [ProtoMember(1)]
        public string DefaultDataPath { get; set; }
        [ProtoMember(2)]
        public string DnsName { get; set; }
        [ProtoMember(3)]
        public string Version { get; set; }
        [ProtoMember(4)]
        public string ExamViewVersion { get; set; }
        [ProtoMember(5)]
        public string LogPath { get; set; }
        [ProtoMember(6)]
        public bool EnableExpandedChannelRange { get; set; }

        #endregion
    }
}
