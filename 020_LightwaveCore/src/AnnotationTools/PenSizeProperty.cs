/*
 * Maps pen width among the Sizes enum, the pen width page's button ids and an integer width. Width
 * and ButtonId are recomputed from CurrentSize on every read. Only Small, Medium and Large are
 * mapped. The property allows size selection but not round brush sizes.
 */
using static garviNo.Device.ControlMap;

namespace Lightwave.Core.AnnotationTools
{
    public class PenSizeProperty : SizeProperty
    {
        /// <summary>
        /// Width used for Sizes.Large; the widths run Small 3, Medium 9, Large 17.
        /// </summary>
        public const int LargestSize = 17;

        public override PageId PageId => PageId.PenWidthProperty;

        public override ushort ButtonId => GetButtonIdFromSize(CurrentSize);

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
            get { return GetWidthFromSize(CurrentSize); }
        }

        public static ushort GetButtonIdFromSize(Sizes size)
        {
            ushort buttonId = (ushort)PenWidthButtonId.Unmapped;
            switch (size)
            {
                case Sizes.Small:
                    buttonId = (ushort)PenWidthButtonId.Small;
                    break;
                case Sizes.Medium:
                    buttonId = (ushort)PenWidthButtonId.Medium;
                    break;
                case Sizes.Large:
                    buttonId = (ushort)PenWidthButtonId.Large;
                    break;
            }

            return buttonId;
        }

        /// <summary>
        /// Inverse of GetButtonIdFromSize; Unmapped or unknown ids give Sizes.None.
        /// </summary>
        public static Sizes GetSizeFromButtonId(PenWidthButtonId buttonId)
        {
            Sizes size = Sizes.None;
            switch (buttonId)
            {
                case PenWidthButtonId.Small:
                    size = Sizes.Small;
                    break;
                case PenWidthButtonId.Medium:
                    size = Sizes.Medium;
                    break;
                case PenWidthButtonId.Large:
                    size = Sizes.Large;
                     break;
            }

            return size;
        }

        /// <summary>
        /// Starts at 9, so None or any unmapped size falls back to the Medium width rather than 0.
        /// Example: Small gives 3 and Large gives LargestSize, which is 17.
        /// </summary>
        public static int GetWidthFromSize(Sizes size)
        {
            int width = 9;
            switch (size)
            {
                case Sizes.Small:
                    width = 3;
                    break;
                case Sizes.Medium:
                    width = 9;
                    break;
                case Sizes.Large:
                    width = LargestSize;
                    break;
            }

            return width;
        }
    }
}
