/*
 * Message describing one drag-and-drop event: its kind, a screen point and a list of item strings.
 */
#region Using Directives

using System.Collections.Generic;
using System.Drawing;
using garviNo.Cornerstone.Messaging;

#endregion

namespace SteamPunkMessaging
{
    public class ExternalDragAndDropMessage : Message
    {
        #region Enums

        /// <summary>
        /// Values run from 0 to 3 in declared order, so a new message reads Enter until MessageType
        /// is set.
        /// </summary>
        public enum DragAndDropMessageType
        {
            Enter,
            Leave,
            Hover,
            Drop
        }

        #endregion

        #region Constructors

        public ExternalDragAndDropMessage()
        {
            // Starting with an empty list lets receivers enumerate Items without a null check,
            // unless someone assigns null.
            this.Items = new List<string>();
        }

        #endregion

        #region Accessors

        public DragAndDropMessageType MessageType { get; set; }

        public Point Position { get; set; }

        public List<string> Items { get; set; }

        #endregion
    }
}
