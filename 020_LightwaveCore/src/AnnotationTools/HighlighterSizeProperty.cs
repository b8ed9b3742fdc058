/*
 * Maps highlighter sizes to highlighter-width page button ids and to widths, and maps button ids
 * back to sizes. Brush-size selection is allowed and round-brush selection is not.
 */
using static garviNo.Device.ControlMap;
using garviNo.Device.DeviceMessages;

namespace Lightwave.Core.AnnotationTools
{
    public class HighlighterSizeProperty : SizeProperty
    {
        public override PageId PageId
        {
            get { return PageId.Highlighter_Widths; }
        }

        public override ushort ButtonId
        {
            // Tracks CurrentSize on each read. Sizes.None or any unlisted size gives 0, and the
            // click is then not sent.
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
            // Derived from CurrentSize on each read, so a size change updates the width with no
            // extra step.
            get { return GetWidthFromSize(CurrentSize); }
        }

        /// <summary>
        /// Size-to-button table read by ButtonId. Its three cases mirror GetSizeFromButtonId.
        /// </summary>
        public static ushort GetButtonIdFromSize(Sizes size)
        {
            ushort buttonId = 0;

            switch (size)
            {
                case Sizes.Small:
                    buttonId = (ushort) HighlighterWidthButtonId.Small;
                    break;
                case Sizes.Medium:
                    buttonId = (ushort) HighlighterWidthButtonId.Medium;
                    break;
                case Sizes.Large:
                    buttonId = (ushort) HighlighterWidthButtonId.Large;
                    break;
            }

            return buttonId;
        }

        /// <summary>
        /// Inverse of GetButtonIdFromSize. A button id without a case gives Sizes.None.
        /// </summary>
        public static Sizes GetSizeFromButtonId(HighlighterWidthButtonId buttonId)
        {
            var size = Sizes.None;

            switch (buttonId)
            {
                case HighlighterWidthButtonId.Small:
                    size = Sizes.Small;
                    break;
                case HighlighterWidthButtonId.Medium:
                    size = Sizes.Medium;
                    break;
                case HighlighterWidthButtonId.Large:
                    size = Sizes.Large;
                    break;
            }

            return size;
        }

        public static int GetWidthFromSize(Sizes size)
        {
            // The fallback 15 equals the Small width, so None or an unlisted size gives the same
            // width as Small: None 15, Small 15, Medium 29, Large 55.
            int width = 15;

            switch (size)
            {
                case Sizes.Small:
                    width = 15;
                    break;
                case Sizes.Medium:
                    width = 29;
                    break;
                case Sizes.Large:
                    width = 55;
                    break;
            }

            return width;
        }
    }
}
