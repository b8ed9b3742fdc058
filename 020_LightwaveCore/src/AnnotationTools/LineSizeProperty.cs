/*
 * Maps line sizes to line-width page button ids and to widths, and maps button ids back to sizes.
 * Brush-size selection is allowed and round-brush selection is not.
 */
using static garviNo.Device.ControlMap;
using garviNo.Device.DeviceMessages;

namespace Lightwave.Core.AnnotationTools
{
    public class LineSizeProperty : SizeProperty
    {
        public override PageId PageId
        {
            get { return PageId.Line_Widths; }
        }

        public override ushort ButtonId
        {
            // Derived from CurrentSize. An unlisted size yields 0, which
            // AnnotationToolBase.SendMessage drops instead of sending.
            get { return GetButtonIdFromSize(CurrentSize); }
        }

        public override bool AllowBrushSizeSelection
        {
            get { return true; }
        }

        public override bool AllowRoundBrushSizeSelection
        {
            get { return false; }
        }

        public override int Width
        {
            // Computed on each read. LineTool starts at Medium, so a new line tool reports a width
            // of 5.
            get { return GetWidthFromSize(CurrentSize); }
        }

        /// <summary>
        /// Button lookup read by ButtonId. Each listed size maps to the LineWidthButtonId member of
        /// the same name.
        /// </summary>
        public static ushort GetButtonIdFromSize(Sizes size)
        {
            ushort buttonId = 0;

            switch (size)
            {
                case Sizes.Small:
                    buttonId = (ushort) LineWidthButtonId.Small;
                    break;
                case Sizes.Medium:
                    buttonId = (ushort) LineWidthButtonId.Medium;
                    break;
                case Sizes.Large:
                    buttonId = (ushort) LineWidthButtonId.Large;
                    break;
            }

            return buttonId;
        }

        /// <summary>
        /// Inverse of GetButtonIdFromSize. Unknown button ids return Sizes.None.
        /// </summary>
        public static Sizes GetSizeFromButtonId(LineWidthButtonId buttonId)
        {
            var size = Sizes.None;

            switch (buttonId)
            {
                case LineWidthButtonId.Small:
                    size = Sizes.Small;
                    break;
                case LineWidthButtonId.Medium:
                    size = Sizes.Medium;
                    break;
                case LineWidthButtonId.Large:
                    size = Sizes.Large;
                    break;
            }

            return size;
        }

        public static int GetWidthFromSize(Sizes size)
        {
            // The fallback 5 equals the Medium width, so Sizes.None gives the same width as
            // Medium: Small 3, None or Medium 5, Large 9.
            int width = 5;

            switch (size)
            {
                case Sizes.Small:
                    width = 3;
                    break;
                case Sizes.Medium:
                    width = 5;
                    break;
                case Sizes.Large:
                    width = 9;
                    break;
            }

            return width;
        }
    }
}
