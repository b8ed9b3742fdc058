/*
 * Message carrying a visibility flag and a toggle flag; nothing here relates the two or sets
 * either one.
 */
#region Using Directives

using garviNo.Cornerstone.Messaging;

#endregion

namespace SteamPunkMessaging
{
    public class SessionControlVisibilityMessage : Message
    {
        #region Constructors

        #endregion

        #region Accessors

        public bool IsVisible { get; set; }

        public bool IsToggle { get; set; }

        #endregion
    }
}
