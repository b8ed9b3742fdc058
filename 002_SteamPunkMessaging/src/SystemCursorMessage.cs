/*
 * Message carrying a cursor position, the current and previous left-button states, a hot-zone flag
 * and a SendMessages flag, all plain settable values.
 */
#region Using Directives

using garviNo.Cornerstone.Messaging;

#endregion

namespace SteamPunkMessaging
{
    public class SystemCursorMessage : Message
    {
        #region Constructors

        #endregion

        #region Accessors

        public bool SendMessages { get; set; }

        public bool IsLeftDown { get; set; }

        public bool WasLeftDown { get; set; }

        public bool IsInHotZone { get; set; }

        public int X { get; set; }

        public int Y { get; set; }

        #endregion
    }
}
