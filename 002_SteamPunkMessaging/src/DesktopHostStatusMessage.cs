/*
 * Protobuf contract message carrying one status string under field tag 1.
 */
#region Using Directives

using garviNo.Cornerstone.Messaging;
using ProtoBuf;

#endregion

namespace SteamPunkMessaging
{
    [ProtoContract]
    public class DesktopHostStatusMessage : Message, IProtoBufSerialization
    {
        #region Accessors

        /// <summary>
        /// This property has the same name as the base type, so inside this class the name Message
        /// resolves to the property, not the type.
        /// </summary>
        [ProtoMember(1)]
        public string Message { get; set; }

        #endregion
    }
}
