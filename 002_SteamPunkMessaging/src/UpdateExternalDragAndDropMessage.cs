/*
 * Message carrying one flag that tells whether the drag is over a drop zone.
 */
#region Using Directives

using garviNo.Cornerstone.Messaging;

#endregion

namespace SteamPunkMessaging
{
    public class UpdateExternalDragAndDropMessage : Message
    {
        #region Constructors

        #endregion

        #region Accessors

        public bool IsOverDropZone { get; set; }

        #endregion
    }
}
