/*
 * Message reporting a change in a teaching session's state, with the session object and a reset
 * flag.
 */
#region Using Directives

using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Domain.Entities;

#endregion

namespace SteamPunkMessaging
{
    public class SessionStateChangeMessage : Message
    {
        #region Enums

        /// <summary>
        /// Stopped is an alias of Ended (1), so either name matches the same value; Started is 0
        /// and is the default for a new message.
        /// </summary>
        public enum SessionState
        {
            Started,
            Ended,
            /// <summary>
            /// A teacher-paced session on hold.
            /// </summary>
            Pause,
            Stopped = Ended
        }

        #endregion
        #region Constructors

        #endregion

        #region Accessors

        public ITeachingSession TeachingSession { get; set; }

        public SessionState State { get; set; }

        public bool ShouldReset { get; set; }
        #endregion
    }
}
