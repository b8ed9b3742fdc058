/*
 * Supplies the highlighter color property: five highlighter colors, each tied to a button on the
 * highlighter page and to a packed integer value from ColorProperty.GetColor. The static lookups
 * serve both the instance members and any caller that needs the mapping without an instance.
 */
using static garviNo.Device.ControlMap;

namespace Lightwave.Core.AnnotationTools
{
    public class HighlighterColorProperty : ColorProperty
    {
        public override PageId PageId
        {
            get { return PageId.Highlighter; }
        }

        public override ushort ButtonId
        {
            // Recomputed from CurrentColor on every read. A non-highlighter color such as
            // ToolColor.Yellow gives 0, which AnnotationToolBase.SendMessage drops.
            get { return GetButtonIdFromColor(CurrentColor); }
        }

        public override bool AllowColorSelection
        {
            get { return true; }
        }

        /// <summary>
        /// Routes the overridden lookup to the static table below, so instance and static callers
        /// share one mapping.
        /// </summary>
        protected override int GetArgb(ToolColor color)
        {
            return GetArgbFromColor(color);
        }

        /// <summary>
        /// Only the five Highlighter colors have cases. Every other ToolColor leaves buttonId at 0.
        /// </summary>
        public static ushort GetButtonIdFromColor(ToolColor color)
        {
            ushort buttonId = 0;

            switch (color)
            {
                case ToolColor.HighlighterGreen:
                    buttonId = (ushort) HighlighterColorButtonId.Green;
                    break;
                case ToolColor.HighlighterLavender:
                    buttonId = (ushort) HighlighterColorButtonId.Lavender;
                    break;
                case ToolColor.HighlighterOrange:
                    buttonId = (ushort) HighlighterColorButtonId.Orange;
                    break;
                case ToolColor.HighlighterSkyBlue:
                    buttonId = (ushort) HighlighterColorButtonId.SkyBlue;
                    break;
                case ToolColor.HighlighterYellow:
                    buttonId = (ushort) HighlighterColorButtonId.Yellow;
                    break;
            }

            return buttonId;
        }

        /// <summary>
        /// Reverses GetButtonIdFromColor pair by pair. A button id without a case gives
        /// ToolColor.None.
        /// </summary>
        public static ToolColor GetColorFromButtonId(HighlighterColorButtonId buttonId)
        {
            ToolColor color = ToolColor.None;

            switch (buttonId)
            {
                case HighlighterColorButtonId.Green:
                    color = ToolColor.HighlighterGreen;
                    break;
                case HighlighterColorButtonId.Lavender:
                    color = ToolColor.HighlighterLavender;
                    break;
                case HighlighterColorButtonId.Orange:
                    color = ToolColor.HighlighterOrange;
                    break;
                case HighlighterColorButtonId.SkyBlue:
                    color = ToolColor.HighlighterSkyBlue;
                    break;
                case HighlighterColorButtonId.Yellow:
                    color = ToolColor.HighlighterYellow;
                    break;
            }

            return color;
        }

        public static int GetArgbFromColor(ToolColor color)
        {
            // Stays 0 for None and for any color outside the five listed, including all the line
            // colors.
            int argb = 0;

            switch (color)
            {
                case ToolColor.HighlighterGreen:
                    // Each entry passes four byte values to GetColor, and the first is 255 in
                    // every case, so only the remaining three differ between colors.
                    argb = ColorProperty.GetColor(255, 0, 255, 0);
                    break;

                case ToolColor.HighlighterLavender:
                    argb = ColorProperty.GetColor(255, 255, 128, 255);
                    break;

                case ToolColor.HighlighterOrange:
                    argb = ColorProperty.GetColor(255, 255, 128, 0);
                    break;

                case ToolColor.HighlighterSkyBlue:
                    argb = ColorProperty.GetColor(255, 128, 255, 255);
                    break;

                case ToolColor.HighlighterYellow:
                    argb = ColorProperty.GetColor(255, 255, 255, 0);
                    break;
            }

            return argb;
        }
    }
}
