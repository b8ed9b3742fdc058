/*
 * Maps shape tool colors among ToolColor, the shape color page's button ids and packed ARGB, and
 * derives the outline flag from the color. Every ToolColor set through CurrentColor also sets
 * IsOutline, so one enum value carries both the hue and the fill or outline style. ButtonId and
 * ARGB are then read from the stored color. Ten fill colors and their ten outline variants have
 * buttons. GetArgbFromColor gives each outline variant the same value as its fill, so the style
 * survives only in IsOutline.
 */
using static garviNo.Device.ControlMap;

namespace Lightwave.Core.AnnotationTools
{
    public class ShapeColorProperty : ColorProperty
    {
        public override PageId PageId => PageId.ShapeColorProperty;

        /// <summary>
        /// The common ushort ButtonId. Maps to PageId's ButtonTable.
        /// </summary>
        public override ushort ButtonId => GetButtonIdFromColor(CurrentColor);

        /// <summary>
        /// True, so this property lets the user choose a color.
        /// </summary>
        public override bool AllowColorSelection
        {
            get { return true; }
        }

        /// <summary>
        /// Keeps IsOutline in step with the color. The value is stored first through the base
        /// property. IsOutline is then set true for exactly the ten outline colors and false for
        /// every other value, including None and values outside the enum. Example: setting
        /// RedOutline makes IsOutline true, and setting Red afterwards clears it.
        /// </summary>
        public override ToolColor CurrentColor
        {
            get
            {
                return base.CurrentColor;
            }
            set 
            { 
                base.CurrentColor = value;
                // This list must name every outline ToolColor. If a new outline color is missing
                // here, IsOutline stays false while ButtonId and ARGB still treat the color as an
                // outline button.
                if (value == ToolColor.BlackOutline || value == ToolColor.BrownOutline || value == ToolColor.Gray50Outline
                    || value == ToolColor.GreenOutline || value == ToolColor.IndigoOutline || value == ToolColor.OrangeOutline
                    || value == ToolColor.PurpleOutline || value == ToolColor.RedOutline || value == ToolColor.YellowOutline
                    || value == ToolColor.WhiteOutline)
                {
                    IsOutline = true;
                }
                else
                {
                    IsOutline = false;
                }
            }
        }

        /// <summary>
        /// Uses this class's table, where outline variants share their fill color's ARGB; the pen
        /// table would return 0 for them.
        /// </summary>
        protected override int GetArgb(ToolColor color)
        {
            return GetArgbFromColor(color);
        }

        /// <summary>
        /// Only colors offered on the shape page have a case: Gray50, Brown, Red, Orange, Yellow,
        /// Green, Indigo, Purple, Black, White and the outline of each. Pen-only colors such as
        /// BlueGray, Gold or Lime, highlighter colors and None stay Unmapped.
        /// PenColorProperty.GetButtonIdFromColor returns ids from a different enum, so each ushort
        /// is meaningful only with its own PageId.
        /// </summary>
        public static ushort GetButtonIdFromColor(ToolColor color)
        {
            ushort buttonId = (ushort)ShapeColorButtonId.Unmapped;
            switch (color)
            {
                case ToolColor.Gray50:
                    buttonId = (ushort)ShapeColorButtonId.Gray50;
                    break;
                case ToolColor.Brown:
                    buttonId = (ushort)ShapeColorButtonId.Brown;
                    break;
                case ToolColor.Red:
                    buttonId = (ushort)ShapeColorButtonId.Red;
                    break;
                case ToolColor.Orange:
                    buttonId = (ushort)ShapeColorButtonId.Orange;
                    break;
                case ToolColor.Yellow:
                    buttonId = (ushort)ShapeColorButtonId.Yellow;
                    break;
                case ToolColor.Green:
                    buttonId = (ushort)ShapeColorButtonId.Green;
                    break;
                case ToolColor.Indigo:
                    buttonId = (ushort)ShapeColorButtonId.Indigo;
                    break;
                case ToolColor.Purple:
                    buttonId = (ushort)ShapeColorButtonId.Purple;
                    break;
                case ToolColor.Gray50Outline:
                    buttonId = (ushort)ShapeColorButtonId.Gray50Outline;
                    break;
                case ToolColor.BrownOutline:
                    buttonId = (ushort)ShapeColorButtonId.BrownOutline;
                    break;
                case ToolColor.RedOutline:
                    buttonId = (ushort)ShapeColorButtonId.RedOutline;
                    break;
                case ToolColor.OrangeOutline:
                    buttonId = (ushort)ShapeColorButtonId.OrangeOutline;
                    break;
                case ToolColor.YellowOutline:
                    buttonId = (ushort)ShapeColorButtonId.YellowOutline;
                    break;
                case ToolColor.GreenOutline:
                    buttonId = (ushort)ShapeColorButtonId.GreenOutline;
                    break;
                case ToolColor.IndigoOutline:
                    buttonId = (ushort)ShapeColorButtonId.IndigoOutline;
                    break;
                case ToolColor.PurpleOutline:
                    buttonId = (ushort)ShapeColorButtonId.PurpleOutline;
                    break;
                case ToolColor.Black:
                    buttonId = (ushort)ShapeColorButtonId.Black;
                    break;
                case ToolColor.BlackOutline:
                    buttonId = (ushort)ShapeColorButtonId.BlackOutline;
                    break;
                case ToolColor.WhiteOutline:
                    buttonId = (ushort)ShapeColorButtonId.WhiteOutline;
                    break;
                case ToolColor.White:
                    buttonId = (ushort)ShapeColorButtonId.White;
                    break;
            }

            return buttonId;
        }

        /// <summary>
        /// Inverse of GetButtonIdFromColor for all twenty shape buttons; Unmapped or unknown ids
        /// give None. Outline ids map to outline colors, so assigning the result to CurrentColor
        /// restores IsOutline too. Example: ShapeColorButtonId.GreenOutline gives
        /// ToolColor.GreenOutline, and setting that makes IsOutline true.
        /// </summary>
        public static ToolColor GetColorFromButtonId(ShapeColorButtonId buttonId)
        {
            ToolColor toolColor = ToolColor.None;
            switch (buttonId)
            {
                case ShapeColorButtonId.Black:
                    toolColor = ToolColor.Black;
                    break;
                case ShapeColorButtonId.BlackOutline:
                    toolColor = ToolColor.BlackOutline;
                    break;
                case ShapeColorButtonId.Brown:
                    toolColor = ToolColor.Brown;
                    break;
                case ShapeColorButtonId.BrownOutline:
                    toolColor = ToolColor.BrownOutline;
                    break;
                case ShapeColorButtonId.Gray50:
                    toolColor = ToolColor.Gray50;
                    break;
                case ShapeColorButtonId.Gray50Outline:
                    toolColor = ToolColor.Gray50Outline;
                    break;
                case ShapeColorButtonId.Green:
                    toolColor = ToolColor.Green;
                    break;
                case ShapeColorButtonId.GreenOutline:
                    toolColor = ToolColor.GreenOutline;
                    break;
                case ShapeColorButtonId.Indigo:
                    toolColor = ToolColor.Indigo;
                    break;
                case ShapeColorButtonId.IndigoOutline:
                    toolColor = ToolColor.IndigoOutline;
                    break;
                case ShapeColorButtonId.Orange:
                    toolColor = ToolColor.Orange;
                    break;
                case ShapeColorButtonId.OrangeOutline:
                    toolColor = ToolColor.OrangeOutline;
                    break;
                case ShapeColorButtonId.Purple:
                    toolColor = ToolColor.Purple;
                    break;
                case ShapeColorButtonId.PurpleOutline:
                    toolColor = ToolColor.PurpleOutline;
                    break;
                case ShapeColorButtonId.Red:
                    toolColor = ToolColor.Red;
                    break;
                case ShapeColorButtonId.RedOutline:
                    toolColor = ToolColor.RedOutline;
                    break;
                case ShapeColorButtonId.Yellow:
                    toolColor = ToolColor.Yellow;
                    break;
                case ShapeColorButtonId.YellowOutline:
                    toolColor = ToolColor.YellowOutline;
                    break;
                case ShapeColorButtonId.WhiteOutline:
                    toolColor = ToolColor.WhiteOutline;
                    break;
                case ShapeColorButtonId.White:
                    toolColor = ToolColor.White;
                    break;
            }

            return toolColor;
        }

        /// <summary>
        /// Packs colors as opaque ARGB through GetColor, with each outline case falling through to
        /// its fill color's value. For example, BlackOutline and Black both give 0xFF000000. It
        /// also covers colors with no shape button, such as BlueGray and Lavender, so ARGB still
        /// has a value if one is assigned. None, highlighter colors and other values return the
        /// initial 0.
        /// </summary>
        public static int GetArgbFromColor(ToolColor color)
        {
            // A result of 0 is transparent black, distinct from opaque black.
            int result = 0;
            switch (color)
            {
                case ToolColor.Black:
                case ToolColor.BlackOutline:
                    result = GetColor(255, 0, 0, 0);
                    break;
                case ToolColor.BlueGray:
                    result = GetColor(255, 112, 146, 190);
                    break;
                case ToolColor.Brown:
                case ToolColor.BrownOutline:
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
                case ToolColor.Gray50Outline:
                    result = GetColor(255, 127, 127, 127);
                    break;
                case ToolColor.Green:
                case ToolColor.GreenOutline:
                    result = GetColor(255, 34, 177, 76);
                    break;
                case ToolColor.Indigo:
                case ToolColor.IndigoOutline:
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
                case ToolColor.OrangeOutline:
                    result = GetColor(255, 255, 127, 39);
                    break;
                case ToolColor.Purple:
                case ToolColor.PurpleOutline:
                    result = GetColor(255, 163, 73, 164);
                    break;
                case ToolColor.Red:
                case ToolColor.RedOutline:
                    result = GetColor(255, 237, 28, 36);
                    break;
                case ToolColor.Rose:
                    result = GetColor(255, 255, 174, 201);
                    break;
                case ToolColor.Turquoise:
                    result = GetColor(255, 0, 162, 232);
                    break;
                case ToolColor.White:
                case ToolColor.WhiteOutline:
                    // All four bytes are 255, giving 0xFFFFFFFF, which is -1 as an int.
                    result = GetColor(255, 255, 255, 255);
                    break;
                case ToolColor.Yellow:
                case ToolColor.YellowOutline:
                    result = GetColor(255, 255, 245, 0);
                    break;
            }
            return result;
        }
    }
}
