/*
 * Message carrying a session Guid with started and self-paced flags, all at their type defaults on
 * a new instance.
 */
#region Using Directives

using System;
using garviNo.Cornerstone.Messaging;

#endregion

namespace SteamPunkMessaging
{
    public class TeachingSessionMessage : Message
    {
        #region Constructors

        #endregion

        #region Accessors

        public Guid SessionId { get; set; }

        public bool IsStarted { get; set; }

        public bool IsSelfPaced { get; set; }

        #endregion
    }
}
