/*
 * Protobuf contract message carrying a self-paced flag under tag 1 and a list of session students
 * under tag 2; the list is not created here and reads null until set.
 */
#region Using Directives

using System.Collections.Generic;
using garviNo.Cornerstone.Messaging;
using Srs.Core;
using ProtoBuf;

#endregion

namespace SteamPunkMessaging
{
    [ProtoContract]
    public class SrsRosterMessage : Message, IProtoBufSerialization
    {
        #region Constructors

        #endregion

        #region Accessors

        [ProtoMember(1)]
        public bool IsSelfPaced { get; set; }

        [ProtoMember(2)]
        public List<SessionStudent> SessionStudents { get; set; }

        #endregion
    }
}
