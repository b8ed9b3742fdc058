/*
 * Message identifying a teaching session and a plugin by Guid; each reads Guid.Empty until set.
 */
#region Using Directives

using System;
using garviNo.Cornerstone.Messaging;

#endregion

namespace SteamPunkMessaging
{
    public class ResendTestMessage : Message
    {
        #region Constructors

        #endregion

        #region Accessors

        public Guid TeachingSessionId { get; set; }
        public Guid PluginId { get; set; }

        #endregion
    }
}
