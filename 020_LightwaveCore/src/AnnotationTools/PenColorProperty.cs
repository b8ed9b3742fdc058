/*
 * Maps pen colors among three forms: the ToolColor enum, the pen color page's button ids, and
 * packed ARGB integers. ButtonId and ARGB are computed from CurrentColor on every read through the
 * static lookups below, so changing the color immediately changes the reported button. Only the
 * twenty plain colors have entries. Outline and highlighter colors, None and any other value map
 * to Unmapped and to ARGB 0. GetColorFromButtonId inverts GetButtonIdFromColor for those twenty
 * colors, turning a pressed button back into a ToolColor.
 */
using static garviNo.Device.ControlMap;

namespace Lightwave.Core.AnnotationTools
{
    public class PenColorProperty : ColorProperty
    {
        public override PageId PageId => PageId.PenColorProperty;

        /// <summary>
        /// The common ushort ButtonId. Maps to PageId's ButtonTable.
        /// </summary>
        public override ushort ButtonId => GetButtonIdFromColor(CurrentColor);

        /// <summary>
        /// True, so this property lets the user choose a color, unlike NoColorProperty.
        /// </summary>
        public override bool AllowColorSelection
        {
            get { return true; }
        }

        /// <summary>
        /// Routes the base class's ARGB through the pen table. As a result, an outline color such
        /// as RedOutline gives 0 here, whereas ShapeColorProperty gives it the red value.
        /// </summary>
        protected override int GetArgb(ToolColor color)
        {
            return GetArgbFromColor(color);
        }

        /// <summary>
        /// Starts from Unmapped and overwrites it only on a matching case. Any color without a pen
        /// button, for example GreenOutline or HighlighterYellow, therefore returns Unmapped rather
        /// than throwing. Each case pairs the two enums by the same member name.
        /// </summary>
        public static ushort GetButtonIdFromColor(ToolColor color)
        {
            ushort buttonId = (ushort)PenColorButtonId.Unmapped;
            switch (color)
            {
                case ToolColor.Black:
                    // The enum member is cast to ushort, so the reported number is its underlying
                    // value in PenColorButtonId.
                    buttonId = (ushort)PenColorButtonId.Black;
                    break;
                case ToolColor.BlueGray:
                    buttonId = (ushort)PenColorButtonId.BlueGray;
                    break;
                case ToolColor.Brown:
                    buttonId = (ushort)PenColorButtonId.Brown;
                    break;
                case ToolColor.DarkRed:
                    buttonId = (ushort)PenColorButtonId.DarkRed;
                    break;
                case ToolColor.Gold:
                    buttonId = (ushort)PenColorButtonId.Gold;
                    break;
                case ToolColor.Gray25:
                    buttonId = (ushort)PenColorButtonId.Gray25;
                    break;
                case ToolColor.Gray50:
                    buttonId = (ushort)PenColorButtonId.Gray50;
                    break;
                case ToolColor.Green:
                    buttonId = (ushort)PenColorButtonId.Green;
                    break;
                case ToolColor.Indigo:
                    buttonId = (ushort)PenColorButtonId.Indigo;
                    break;
                case ToolColor.Lavender:
                    buttonId = (ushort)PenColorButtonId.Lavender;
                    break;
                case ToolColor.LightTurquoise:
                    buttonId = (ushort)PenColorButtonId.LightTurquoise;
                    break;
                case ToolColor.LightYellow:
                    buttonId = (ushort)PenColorButtonId.LightYellow;
                    break;
                case ToolColor.Lime:
                    buttonId = (ushort)PenColorButtonId.Lime;
                    break;
                case ToolColor.Orange:
                    buttonId = (ushort)PenColorButtonId.Orange;
                    break;
                case ToolColor.Purple:
                    buttonId = (ushort)PenColorButtonId.Purple;
                    break;
                case ToolColor.Red:
                    buttonId = (ushort)PenColorButtonId.Red;
                    break;
                case ToolColor.Rose:
                    buttonId = (ushort)PenColorButtonId.Rose;
                    break;
                case ToolColor.Turquoise:
                    buttonId = (ushort)PenColorButtonId.Turquoise;
                    break;
                case ToolColor.White:
                    buttonId = (ushort)PenColorButtonId.White;
                    break;
                case ToolColor.Yellow:
                    buttonId = (ushort)PenColorButtonId.Yellow;
                    break;
            }

            return buttonId;
        }

        /// <summary>
        /// Inverse of GetButtonIdFromColor: Unmapped or any id without a case returns None. Round
        /// trip example: Lime gives PenColorButtonId.Lime, which gives Lime back.
        /// </summary>
        public static ToolColor GetColorFromButtonId(PenColorButtonId buttonId)
        {
            // None is the result for every id that is not a pen color button, and it is also the
            // value NoColorProperty reports.
            ToolColor toolColor = ToolColor.None;
            switch (buttonId)
            {
                case PenColorButtonId.Black:
                    toolColor = ToolColor.Black;
                    break;
                case PenColorButtonId.BlueGray:
                    toolColor = ToolColor.BlueGray;
                    break;
                case PenColorButtonId.Brown:
                    toolColor = ToolColor.Brown;
                    break;
                case PenColorButtonId.DarkRed:
                    toolColor = ToolColor.DarkRed;
                    break;
                case PenColorButtonId.Gold:
                    toolColor = ToolColor.Gold;
                    break;
                case PenColorButtonId.Gray25:
                    toolColor = ToolColor.Gray25;
                    break;
                case PenColorButtonId.Gray50:
                    toolColor = ToolColor.Gray50;
                    break;
                case PenColorButtonId.Green:
                    toolColor = ToolColor.Green;
                    break;
                case PenColorButtonId.Indigo:
                    toolColor = ToolColor.Indigo;
                    break;
                case PenColorButtonId.Lavender:
                    toolColor = ToolColor.Lavender;
                    break;
                case PenColorButtonId.LightTurquoise:
                    toolColor = ToolColor.LightTurquoise;
                    break;
                case PenColorButtonId.LightYellow:
                    toolColor = ToolColor.LightYellow;
                    break;
                case PenColorButtonId.Lime:
                    toolColor = ToolColor.Lime;
                    break;
                case PenColorButtonId.Orange:
                    toolColor = ToolColor.Orange;
                    break;
                case PenColorButtonId.Purple:
                    toolColor = ToolColor.Purple;
                    break;
                case PenColorButtonId.Red:
                    toolColor = ToolColor.Red;
                    break;
                case PenColorButtonId.Rose:
                    toolColor = ToolColor.Rose;
                    break;
                case PenColorButtonId.Turquoise:
                    toolColor = ToolColor.Turquoise;
                    break;
                case PenColorButtonId.White:
                    toolColor = ToolColor.White;
                    break;
                case PenColorButtonId.Yellow:
                    toolColor = ToolColor.Yellow;
                    break;
            }

            return toolColor;
        }

        /// <summary>
        /// Packs each pen color as fully opaque ARGB through GetColor. Example: Orange gives
        /// GetColor(255, 255, 127, 39), which is 0xFFFF7F27 with alpha FF in the top byte.
        /// </summary>
        public static int GetArgbFromColor(ToolColor color)
        {
            // Colors without a case return this initial 0, which is alpha 0 with all channels 0.
            // That keeps it distinct from opaque black, which is 0xFF000000.
            int result = 0;
            switch (color)
            {
				case ToolColor.Black:
                    result = GetColor(255, 0, 0, 0);
					break;
                case ToolColor.BlueGray:
                    // Arguments run alpha, red, green, blue, matching the shift order in GetColor.
                    result = GetColor(255, 112, 146, 190);
                    break;
                case ToolColor.Brown:
                    result = GetColor(255, 185, 122, 87);
                    break;
                case ToolColor.DarkRed:
                    result = GetColor(255, 136, 0, 21);
                    break;
                case ToolColor.Gold:
                    result = GetColor(255, 255, 201, 14);
                    break;
                case ToolColor.Gray25:
                    result = GetColor(255, 195, 195, 195);
                    break;
                case ToolColor.Gray50:
                    result = GetColor(255, 127, 127, 127);
                    break;
                case ToolColor.Green:
                    result = GetColor(255, 34, 177, 76);
                    break;
                case ToolColor.Indigo:
                    result = GetColor(255, 63, 72, 204);
                    break;
                case ToolColor.Lavender:
                    result = GetColor(255, 200, 191, 231);
                    break;
                case ToolColor.LightTurquoise:
                    result = GetColor(255, 153, 217, 234);
                    break;
                case ToolColor.LightYellow:
                    result = GetColor(255, 239, 228, 176);
                     break;
                case ToolColor.Lime:
                    result = GetColor(255, 181, 230, 29);
                    break;
                case ToolColor.Orange:
                    result = GetColor(255, 255, 127, 39);
                    break;
                case ToolColor.Purple:
                    result = GetColor(255, 163, 73, 164);
                    break;
                case ToolColor.Red:
                    result = GetColor(255, 237, 28, 36);
                    break;
                case ToolColor.Rose:
                    result = GetColor(255, 255, 174, 201);
                    break;
                case ToolColor.Turquoise:
                    result = GetColor(255, 0, 162, 232);
                    break;
                case ToolColor.White:
                    result = GetColor(255, 255, 255, 255);
                    break;
                case ToolColor.Yellow:
                    result = GetColor(255, 255, 245, 0);
                    break;
            }
            return result;
        }
    }
}
