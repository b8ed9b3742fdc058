/*
 * Message stamping one activity time, which reads DateTime.MinValue, the default, until a sender
 * sets it.
 */
#region Using Directives

using System;
using garviNo.Cornerstone.Messaging;

#endregion

namespace SteamPunkMessaging
{
    public class MouseActivityMessage : Message
    {
        #region Constructors

        #endregion

        #region Accessors

        public DateTime ActivityTime { get; set; }

        #endregion
    }
}
