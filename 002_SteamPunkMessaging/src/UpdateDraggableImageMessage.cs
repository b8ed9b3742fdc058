/*
 * Message carrying one image path string, which is null until a sender sets it.
 */
#region Using Directives

using garviNo.Cornerstone.Messaging;

#endregion

namespace SteamPunkMessaging
{
    public class UpdateDraggableImageMessage : Message
    {
        #region Constructors

        #endregion

        #region Accessors

        public string ImagePath { get; set; }

        #endregion
    }
}
