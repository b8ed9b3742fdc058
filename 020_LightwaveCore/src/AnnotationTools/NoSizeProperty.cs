/*
 * Size property for a tool with no size: zero width, always Sizes.None, no size selection and no
 * message.
 */
using static garviNo.Device.ControlMap;
using garviNo.Device.DeviceMessages;

namespace Lightwave.Core.AnnotationTools
{
    public class NoSizeProperty : SizeProperty
    {
        public override PageId PageId
        {
            get { return default(PageId); }
        }

        public override ushort ButtonId
        {
            get { return 0; }
        }

        public override bool AllowBrushSizeSelection
        {
            get { return false; }
        }

        public override bool AllowRoundBrushSizeSelection
        {
            get { return false; }
        }

        public override int Width
        {
            get { return 0; }
        }

        public override Sizes CurrentSize
        {
            get { return Sizes.None; }
            set { /* nada... */ }
        }

        /// <summary>
        /// Returns null rather than a message, and AnnotationToolBase.SendMessage skips null.
        /// Because the CurrentSize setter discards every value, reads always return Sizes.None.
        /// </summary>
        public override ButtonClickDeviceMessage GetMessage()
        {
            return null;
        }
    }
}
