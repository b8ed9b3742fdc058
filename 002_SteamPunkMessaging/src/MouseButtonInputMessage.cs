/*
 * Message carrying left and right button states as two independent flags, both false on a new
 * instance.
 */
#region Using Directives

using garviNo.Cornerstone.Messaging;

#endregion

namespace SteamPunkMessaging
{
    public class MouseButtonInputMessage : Message
    {
        #region Constructors

        #endregion

        #region Accessors

        public bool IsLeftButtonDown { get; set; }

        public bool IsRightButtonDown { get; set; }

        #endregion
    }
}
