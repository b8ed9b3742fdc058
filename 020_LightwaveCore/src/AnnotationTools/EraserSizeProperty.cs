/*
 * Maps eraser sizes to eraser-width page button ids and to widths, and maps button ids back to
 * sizes. Round-brush size selection is allowed here and brush-size selection is not.
 */
using static garviNo.Device.ControlMap;
using garviNo.Device.DeviceMessages;

namespace Lightwave.Core.AnnotationTools
{
    public class EraserSizeProperty : SizeProperty
    {
        public override PageId PageId
        {
            get { return PageId.Eraser_Widths; }
        }

        public override ushort ButtonId
        {
            // Follows CurrentSize, so a size other than Small, Medium or Large yields 0, and
            // AnnotationToolBase.SendMessage drops that click.
            get { return GetButtonIdFromSize(CurrentSize); }
        }

        public override bool AllowBrushSizeSelection
        {
            get { return false; }
        }

        public override bool AllowRoundBrushSizeSelection
        {
            get { return true; }
        }

        /// <summary>
        /// Derived from CurrentSize on each read; for example, Medium gives 31.
        /// </summary>
        public override int Width
        {
            get { return GetWidthFromSize(CurrentSize); }
        }

        /// <summary>
        /// Size-to-button table read by ButtonId. Any size without a case returns 0.
        /// </summary>
        public static ushort GetButtonIdFromSize(Sizes size)
        {
            ushort buttonId = 0;

            switch (size)
            {
                case Sizes.Small:
                    buttonId = (ushort) EraserWidthButtonId.Small;
                    break;
                case Sizes.Medium:
                    buttonId = (ushort) EraserWidthButtonId.Medium;
                    break;
                case Sizes.Large:
                    buttonId = (ushort) EraserWidthButtonId.Large;
                    break;
            }

            return buttonId;
        }

        /// <summary>
        /// Inverse of GetButtonIdFromSize. A button id without a case gives Sizes.None.
        /// </summary>
        public static Sizes GetSizeFromButtonId(EraserWidthButtonId buttonId)
        {
            var size = Sizes.None;

            switch (buttonId)
            {
                case EraserWidthButtonId.Small:
                    size = Sizes.Small;
                    break;
                case EraserWidthButtonId.Medium:
                    size = Sizes.Medium;
                    break;
                case EraserWidthButtonId.Large:
                    size = Sizes.Large;
                    break;
            }

            return size;
        }

        public static int GetWidthFromSize(Sizes size)
        {
            // The fallback 21 applies to Sizes.None and any unlisted value. It matches none of the
            // three listed widths, which are 11, 31 and 60.
            int width = 21;

            switch (size)
            {
                case Sizes.Small:
                    width = 11;
                    break;
                case Sizes.Medium:
                    width = 31;
                    break;
                case Sizes.Large:
                    width = 60;
                    break;
            }

            return width;
        }
    }
}
