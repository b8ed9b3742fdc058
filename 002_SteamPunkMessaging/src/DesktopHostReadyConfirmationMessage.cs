/*
 * Protobuf contract message with a single confirmation flag, serialized under field tag 1.
 */
#region Using Directives

using garviNo.Cornerstone.Messaging;
using ProtoBuf;

#endregion

namespace SteamPunkMessaging
{
    [ProtoContract]
    public class DesktopHostReadyConfirmationMessage : Message, IProtoBufSerialization
    {
        #region Accessors

        [ProtoMember(1)]
        public bool IsConfirmed { get; set; }

        #endregion
    }
}
