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
            Ended,
            /// <summary>
            /// The test is set up and waits to be configured before it starts.
            /// </summary>
            ReadyToConfigure,
            // Names used by the device manager client and the desktop.
            Start = Started,
            TestStarted = Started,
            Pause = Paused,
            Resume = Resumed,
            ResumedAutonomous = Resumed,
            ResumedAttended = Resumed,
            End = Ended,
            TestEnded = Ended,
            Completed = Ended,
            Ready = ReadyToConfigure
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
