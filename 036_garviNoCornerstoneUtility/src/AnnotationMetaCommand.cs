using System;
using System.ComponentModel;

namespace garviNo.Cornerstone.Utility
{
    /// <summary>
    /// MemberwiseClone in Copy duplicates every field shallowly, including the PropertyChanged
    /// delegate, so a copy notifies the same subscribers as its source.
    /// </summary>
    [Serializable]
    public class AnnotationMetaCommand : IAnnotationMetaCommand, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        #region Accessors
        /// <summary>
        /// Annotation Camera Tool Id
        /// </summary>
        public short AnnotationToolId { get; set; }

        /// <summary>
        /// Width of tool in pixels
        /// </summary>
        public short Width { get; set; }

        /// <summary>
        /// Int translation to Color
        /// </summary>
        public short Color { get; set; }

        /// <summary>
        /// Int transation to Shape
        /// </summary>
        public short Shape { get; set; }

        /// <summary>
        /// X position of mouse pointer (after removing padding, normalizing)
        /// </summary>
        public int PosX { get; set; }

        /// <summary>
        /// Y position of mouse pointer (after removing padding, normalizing)
        /// </summary>
        public int PosY { get; set; }

        public int Order { get; set; }

        /// <summary>
        /// Indicates if the left button of mouse cursor is down
        /// </summary>
        public bool IsLeftButtonDown { get; set; }

        /// <summary>
        /// Indicates if the right button of mouse cursor is down
        /// </summary>
        public bool IsRightButtonDown { get; set; }

        /// <summary>
        /// Value uniquely identifying the remote device where this annotation command originated
        /// </summary>
        public uint DeviceId { get; set; }

        /// <summary>
        /// Value uniquely identifying the remote user which issued this annotation command.
        /// </summary>
        public string MultiUserName { get; set; }
        #endregion

        public override string ToString()
        {
            // Only device, user and position are printed, not tool, width, colour or shape. A null
            // MultiUserName prints as nothing.
            return "DeviceId " + DeviceId + " MUName " + MultiUserName + " Pos " + PosX + "," + PosY;
        }

        /// <summary>
        /// Copies every interface member onto an existing target. A property added to
        /// IAnnotationMetaCommand must also be added here or it will be lost.
        /// </summary>
        public void CloneTo(IAnnotationMetaCommand target)
        {
            target.AnnotationToolId = AnnotationToolId;
            target.Width = Width;
            target.Color = Color;
            target.Shape = Shape;
            target.PosX = PosX;
            target.PosY = PosY;
            target.Order = Order;

            target.IsLeftButtonDown = IsLeftButtonDown;
            target.IsRightButtonDown = IsRightButtonDown;

            target.DeviceId = DeviceId;
            target.MultiUserName = MultiUserName;
        }

        /// <summary>
        /// Returns null for a null argument rather than throwing. Unlike CloneTo, this always
        /// yields the concrete runtime type of toCopy.
        /// </summary>
        public static AnnotationMetaCommand Copy(AnnotationMetaCommand toCopy)
        {
            AnnotationMetaCommand target = null;
            if (toCopy != null)
            {
                target = (AnnotationMetaCommand)toCopy.MemberwiseClone();
            }
            return target;
        }
    }
}
