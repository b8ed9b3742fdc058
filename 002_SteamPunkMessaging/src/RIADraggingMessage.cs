/*
 * Message reporting a drag event by its kind.
 */
#region Using Directives

using garviNo.Cornerstone.Messaging;

#endregion

namespace SteamPunkMessaging
{
    public class RIADraggingMessage : Message
    {
        #region Enums

        /// <summary>
        /// Values run from 0 to 2 in declared order, so a new message reads DragStarted until
        /// MessageType is set.
        /// </summary>
        public enum RIADraggingMessageType
        {
            DragStarted,
            DragEnded,
            CancelDrag
        }

        #endregion

        #region Constructors

        #endregion

        #region Accessors

        public RIADraggingMessageType MessageType { get; set; }

        #endregion
    }
}
