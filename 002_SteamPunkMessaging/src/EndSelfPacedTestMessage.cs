/*
 * Message carrying a session Guid and a ViewResults flag; SessionId reads Guid.Empty until a
 * sender sets it.
 */
#region Using Directives

using garviNo.Cornerstone.Messaging;
using System;

#endregion

namespace SteamPunkMessaging
{
    public class EndSelfPacedTestMessage : Message
    {
        #region Constructors

        #endregion

        #region Accessors

        public bool ViewResults { get; set; }

        public Guid SessionId { get; set; }

        #endregion
    }
}
