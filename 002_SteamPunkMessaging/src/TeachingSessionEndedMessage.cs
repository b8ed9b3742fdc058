/*
 * Message carrying the Guid of a teaching session, which is Guid.Empty until a sender sets it.
 */
#region Using Directives

using System;
using garviNo.Cornerstone.Messaging;

#endregion

namespace SteamPunkMessaging
{
    public class TeachingSessionEndedMessage : Message
    {
        #region Constructors

        #endregion

        #region Accessors

        public Guid SessionId { get; set; }

        #endregion
    }
}
