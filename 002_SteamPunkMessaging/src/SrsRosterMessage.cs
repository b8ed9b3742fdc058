#region Using Directives

using System.Collections.Generic;
using garviNo.Cornerstone.Messaging;
using Srs.Core;

#endregion

namespace SteamPunkMessaging
{
    /// <summary>
    /// Session roster, sent through protobuf serialization.
    /// </summary>
    public class SrsRosterMessage : Message, IProtoBufSerialization
    {
        #region Constructors

        #endregion

        #region Accessors

        public bool IsSelfPaced { get; set; }

        public List<SessionStudent> SessionStudents { get; set; }

        #endregion
    }
}
