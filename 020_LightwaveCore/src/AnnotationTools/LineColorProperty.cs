/*
 * Supplies the line color property: twenty line colors, each tied to a button on the line-colors
 * page and to a packed integer value built by ColorProperty.GetColor. Three static switch tables
 * hold the mapping: color to button id, button id to color, and color to packed value. The
 * instance members reach these tables through CurrentColor. A new color needs a case in all three
 * tables; otherwise it sends button id 0 and gets value 0.
 */
using static garviNo.Device.ControlMap;

namespace Lightwave.Core.AnnotationTools
{
    public class LineColorProperty : ColorProperty
    {
        public override PageId PageId
        {
            // Line colors use the LineColors page, while highlighter colors use the Highlighter
            // page.
            get { return PageId.LineColors; }
        }

        public override ushort ButtonId
        {
            // Evaluated from CurrentColor on every read. For a highlighter color such as
            // HighlighterYellow it is 0, and AnnotationToolBase.SendMessage then sends nothing.
            get { return GetButtonIdFromColor(CurrentColor); }
        }

        public override bool AllowColorSelection
        {
            get { return true; }
        }

        /// <summary>
        /// Forwards to the static table, so the instance value and GetArgbFromColor stay in step.
        /// </summary>
        protected override int GetArgb(ToolColor color)
        {
            return GetArgbFromColor(color);
        }

        /// <summary>
        /// Read by the ButtonId property, so a color reaches the device only if it has a case in
        /// this table.
        /// </summary>
        public static ushort GetButtonIdFromColor(ToolColor color)
        {
            // 0 stays the result for ToolColor.None and for every color without a case, including
            // the five highlighter colors.
            ushort buttonId = 0;

            switch (color)
            {
                // Each of the twenty cases maps to the LineColorButtonId member of the same name.
                // The alphabetical order of the cases has no effect on the result.
                case ToolColor.Black:
                    buttonId = (ushort) LineColorButtonId.Black;
                    break;
                case ToolColor.BlueGray:
                    buttonId = (ushort) LineColorButtonId.BlueGray;
                    break;
                case ToolColor.Brown:
                    buttonId = (ushort) LineColorButtonId.Brown;
                    break;
                case ToolColor.DarkRed:
                    buttonId = (ushort) LineColorButtonId.DarkRed;
                    break;
                case ToolColor.Gold:
                    buttonId = (ushort) LineColorButtonId.Gold;
                    break;
                case ToolColor.Gray25:
                    buttonId = (ushort) LineColorButtonId.Gray25;
                    break;
                case ToolColor.Gray50:
                    buttonId = (ushort) LineColorButtonId.Gray50;
                    break;
                case ToolColor.Green:
                    buttonId = (ushort) LineColorButtonId.Green;
                    break;
                case ToolColor.Indigo:
                    buttonId = (ushort) LineColorButtonId.Indigo;
                    break;
                case ToolColor.Lavender:
                    buttonId = (ushort) LineColorButtonId.Lavender;
                    break;
                case ToolColor.LightTurquoise:
                    buttonId = (ushort) LineColorButtonId.LightTurquoise;
                    break;
                case ToolColor.LightYellow:
                    buttonId = (ushort) LineColorButtonId.LightYellow;
                    break;
                case ToolColor.Lime:
                    buttonId = (ushort) LineColorButtonId.Lime;
                    break;
                case ToolColor.Orange:
                    buttonId = (ushort) LineColorButtonId.Orange;
                    break;
                case ToolColor.Purple:
                    buttonId = (ushort) LineColorButtonId.Purple;
                    break;
                case ToolColor.Red:
                    buttonId = (ushort) LineColorButtonId.Red;
                    break;
                case ToolColor.Rose:
                    buttonId = (ushort) LineColorButtonId.Rose;
                    break;
                case ToolColor.Turquoise:
                    buttonId = (ushort) LineColorButtonId.Turquoise;
                    break;
                case ToolColor.White:
                    buttonId = (ushort) LineColorButtonId.White;
                    break;
                case ToolColor.Yellow:
                    buttonId = (ushort) LineColorButtonId.Yellow;
                    break;
            }

            return buttonId;
        }

        /// <summary>
        /// Reverses GetButtonIdFromColor case by case. C# rejects duplicate case values, so the
        /// twenty button ids are distinct, and a color mapped to a button id and back comes out
        /// unchanged.
        /// </summary>
        public static ToolColor GetColorFromButtonId(LineColorButtonId buttonId)
        {
            // None is the result for any button id outside the twenty, such as one cast from
            // another page's button enum.
            ToolColor color = ToolColor.None;

            switch (buttonId)
            {
                // Each case undoes the matching case in GetButtonIdFromColor.
                case LineColorButtonId.Black:
                    color = ToolColor.Black;
                    break;
                case LineColorButtonId.BlueGray:
                    color = ToolColor.BlueGray;
                    break;
                case LineColorButtonId.Brown:
                    color = ToolColor.Brown;
                    break;
                case LineColorButtonId.DarkRed:
                    color = ToolColor.DarkRed;
                    break;
                case LineColorButtonId.Gold:
                    color = ToolColor.Gold;
                    break;
                case LineColorButtonId.Gray25:
                    color = ToolColor.Gray25;
                    break;
                case LineColorButtonId.Gray50:
                    color = ToolColor.Gray50;
                    break;
                case LineColorButtonId.Green:
                    color = ToolColor.Green;
                    break;
                case LineColorButtonId.Indigo:
                    color = ToolColor.Indigo;
                    break;
                case LineColorButtonId.Lavender:
                    color = ToolColor.Lavender;
                    break;
                case LineColorButtonId.LightTurquoise:
                    color = ToolColor.LightTurquoise;
                    break;
                case LineColorButtonId.LightYellow:
                    color = ToolColor.LightYellow;
                    break;
                case LineColorButtonId.Lime:
                    color = ToolColor.Lime;
                    break;
                case LineColorButtonId.Orange:
                    color = ToolColor.Orange;
                    break;
                case LineColorButtonId.Purple:
                    color = ToolColor.Purple;
                    break;
                case LineColorButtonId.Red:
                    color = ToolColor.Red;
                    break;
                case LineColorButtonId.Rose:
                    color = ToolColor.Rose;
                    break;
                case LineColorButtonId.Turquoise:
                    color = ToolColor.Turquoise;
                    break;
                case LineColorButtonId.White:
                    color = ToolColor.White;
                    break;
                case LineColorButtonId.Yellow:
                    color = ToolColor.Yellow;
                    break;
            }

            return color;
        }

        /// <summary>
        /// Builds each color from four byte values through ColorProperty.GetColor. The first value
        /// is 255 in every case, so only the last three differ between entries.
        /// </summary>
        public static int GetArgbFromColor(ToolColor color)
        {
            // 0 for None and for unlisted colors, the same fallback that GetButtonIdFromColor
            // uses.
            int argb = 0;

            switch (color)
            {
                // Black passes 0 in all three varying slots; White, further down, passes 255 in
                // all of them.
                case ToolColor.Black:
                    argb = ColorProperty.GetColor(255, 0, 0, 0);
                    break;

                case ToolColor.BlueGray:
                    argb = ColorProperty.GetColor(255, 112, 146, 190);
                    break;

                case ToolColor.Brown:
                    argb = ColorProperty.GetColor(255, 185, 122, 87);
                    break;

                case ToolColor.DarkRed:
                    argb = ColorProperty.GetColor(255, 136, 0, 21);
                    break;

                case ToolColor.Gold:
                    argb = ColorProperty.GetColor(255, 255, 201, 14);
                    break;

                // Gray25 and Gray50 each repeat one value across the three varying slots: 195 for
                // Gray25 and 127 for Gray50.
                case ToolColor.Gray25:
                    argb = ColorProperty.GetColor(255, 195, 195, 195);
                    break;

                case ToolColor.Gray50:
                    argb = ColorProperty.GetColor(255, 127, 127, 127);
                    break;

                case ToolColor.Green:
                    argb = ColorProperty.GetColor(255, 34, 177, 76);
                    break;

                case ToolColor.Indigo:
                    argb = ColorProperty.GetColor(255, 63, 72, 204);
                    break;

                case ToolColor.Lavender:
                    argb = ColorProperty.GetColor(255, 200, 191, 231);
                    break;

                case ToolColor.LightTurquoise:
                    argb = ColorProperty.GetColor(255, 153, 217, 234);
                    break;

                case ToolColor.LightYellow:
                    argb = ColorProperty.GetColor(255, 239, 228, 176);
                    break;

                case ToolColor.Lime:
                    argb = ColorProperty.GetColor(255, 181, 230, 29);
                    break;

                case ToolColor.Orange:
                    argb = ColorProperty.GetColor(255, 255, 127, 39);
                    break;

                case ToolColor.Purple:
                    argb = ColorProperty.GetColor(255, 163, 73, 164);
                    break;

                case ToolColor.Red:
                    argb = ColorProperty.GetColor(255, 237, 28, 36);
                    break;

                case ToolColor.Rose:
                    argb = ColorProperty.GetColor(255, 255, 174, 201);
                    break;

                case ToolColor.Turquoise:
                    argb = ColorProperty.GetColor(255, 0, 162, 232);
                    break;

                case ToolColor.White:
                    argb = ColorProperty.GetColor(255, 255, 255, 255);
                    break;

                // Line Yellow passes 255, 245, 0, while the highlighter table's yellow passes 255,
                // 255, 0, so the two yellows produce different values.
                case ToolColor.Yellow:
                    argb = ColorProperty.GetColor(255, 255, 245, 0);
                    break;
            }

            // The packed value from GetColor, or 0 when no case matched.
            return argb;
        }
    }
}
