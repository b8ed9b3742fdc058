/*
 * Message with a single visibility flag, which is false until a sender sets it.
 */
#region Using Directives

using garviNo.Cornerstone.Messaging;

#endregion

namespace SteamPunkMessaging
{
    public class ToggleTaggingMessage : Message
    {
        #region Constructors

        #endregion

        #region Accessors

        public bool IsVisible { get; set; }

        #endregion
    }
}
