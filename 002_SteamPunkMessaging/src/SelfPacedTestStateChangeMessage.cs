#region Using Directives

using garviNo.Cornerstone.Messaging;

#endregion

namespace SteamPunkMessaging
{
    /// <summary>
    /// Life cycle of a self-paced test.
    /// </summary>
    public class SelfPacedTestStateChangeMessage : Message
    {
        #region Enums

        public enum SessionState
        {
            Started,
            Paused,
            Resumed,
            Ended
        }

        #endregion

        #region Constructors
        #endregion

        #region Accessors

        public SessionState State { get; set; }

        /// <summary>
        /// Applies when the state becomes Ended.
        /// </summary>
        public bool SendScoreAtTestEnd { get; set; }

        #endregion
    }
}
