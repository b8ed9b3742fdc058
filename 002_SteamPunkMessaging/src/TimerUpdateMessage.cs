/*
 * Message reporting timer state as separate minute and second counts plus running and on flags;
 * nothing here limits the range of the seconds.
 */
#region Using Directives

using garviNo.Cornerstone.Messaging;

#endregion

namespace SteamPunkMessaging
{
    public class TimerUpdateMessage : Message
    {
        #region Constructors

        #endregion

        #region Accessors

        public int MinutesRemaining { get; set; }

        public int SecondsRemaining { get; set; }

        public bool IsTimerRunning { get; set; }

        public bool IsTimerOn { get; set; }

        #endregion
    }
}
