/*
 * Protobuf contract message with no members, so only its type is carried.
 */
#region Using Directives

using garviNo.Cornerstone.Messaging;
using ProtoBuf;

#endregion

namespace SteamPunkMessaging
{
    [ProtoContract]
    public class LaunchHelpCenterMessage : Message, IProtoBufSerialization
    {
        #region Constructors

        #endregion
    }
}
