/*
 * Supplies the color property for tools without color. It always reports None and discards
 * assigned colors. Its button id is 0 and its page is unmapped, GetMessage returns null, and ARGB
 * is opaque black whatever color is asked for.
 */
using static garviNo.Device.ControlMap;

namespace Lightwave.Core.AnnotationTools
{
    public class NoColorProperty : ColorProperty
    {
        public override PageId PageId => PageId.Unmapped;

        /// <summary>
        /// The common ushort ButtonId. Maps to PageId's ButtonTable.
        /// </summary>
        public override ushort ButtonId
        {
            get { return 0; }
        }

        public override ToolColor CurrentColor
        {
            get
            {
                return ToolColor.None;
            }
            // The empty setter means that both CopyTo into this object and any direct assignment
            // leave the color at None.
            set
            {
            }
        }

        protected override int GetArgb(ToolColor color)
        {
            return GetColor(255, 0, 0, 0);
        }

        public override bool AllowColorSelection
        {
            get { return false; }
        }

        public override garviNo.Device.DeviceMessages.ButtonClickDeviceMessage GetMessage()
        {
            return null;
        }
    }
}
