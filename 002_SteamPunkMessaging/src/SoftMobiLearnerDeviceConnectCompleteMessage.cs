/*
 * Message carrying one student database Guid, which reads Guid.Empty until a sender sets it.
 */
#region Using Directives

using System;
using garviNo.Cornerstone.Messaging;

#endregion

namespace SteamPunkMessaging
{
    public class SoftMobiLearnerDeviceConnectCompleteMessage : Message
    {
        #region Constructors

        #endregion

        #region Accessors

        public Guid StudentDatabaseID { get; set; }

        #endregion
    }
}
