/*
 * Holds the shared base for annotation tool colors: a current ToolColor, an outline flag, and a
 * packed ARGB integer computed from the color by a lookup that each subclass supplies through
 * GetArgb. Subclasses build their ARGB values with GetColor and state whether the user may pick a
 * color. ARGB re-reads CurrentColor on every access, so it follows every color change without
 * extra bookkeeping. GetRealColor is a separate static mapping from ToolColor to float channels in
 * the 0 to 1 range, with reduced alpha for highlighter colors.
 */
using static garviNo.Device.ControlMap;
using garviNo.Device.DeviceMessages;

namespace Lightwave.Core.AnnotationTools
{
    public abstract class ColorProperty : MappedProperty
    {
        /// <summary>
        /// Virtual so subclasses can fix the value (NoColorProperty always reports None) or derive
        /// IsOutline whenever it is set (ShapeColorProperty).
        /// </summary>
        public virtual ToolColor CurrentColor { get; set; }

        public virtual int ARGB
        {
            get { return GetArgb(CurrentColor); }
        }
        /// <summary>
        /// False until set; within these classes only ShapeColorProperty's CurrentColor setter and
        /// CopyTo change it.
        /// </summary>
        public virtual bool IsOutline { get; protected set; }

        public abstract bool AllowColorSelection { get; }
        protected abstract int GetArgb(ToolColor color);

        /// <summary>
        /// Packs four 8-bit channels into one int, with alpha in the top byte: GetColor(255, 237,
        /// 28, 36) gives 0xFFED1C24. Any alpha of 128 or more sets the sign bit, so opaque colors
        /// are negative ints; opaque black is -16777216.
        /// </summary>
        protected static int GetColor(byte a, byte r, byte g, byte b)
        {
            return (((a) << 24) | ((r) << 16) | ((g) << 8) | (b));
        }
        /// <summary>
        /// The color is copied before the flag. If the target recomputes IsOutline in its
        /// CurrentColor setter, the second assignment overwrites that result, so the target always
        /// ends with the source's outline state. The protected setter is reachable here because the
        /// access is made from inside ColorProperty.
        /// </summary>
        public void CopyTo(ColorProperty other)
        {
            other.CurrentColor = CurrentColor;
            other.IsOutline = IsOutline;
        }

        /// <summary>
        /// Gets Drawing Color From ToolColor
        /// </summary>
        /// <param name="toolColor">Tool Color</param>
        public static void GetRealColor(ToolColor toolColor, out float r, out float g, out float b, out float a)
        {
            // Alpha starts opaque; only the five highlighter branches lower it to 0.5.
            a = 1;

                // Each branch divides byte values by 255 to land in 0 to 1. An outline variant
                // takes the same channels as its fill color; for example, BrownOutline and Brown
                // both give (185/255, 122/255, 87/255).
                if (toolColor == ToolColor.Brown || toolColor == ToolColor.BrownOutline) // shape
                {
                    r = 185f / 255;
                    g = 122f / 255;
                    b = 87f / 255;
                }
                else if (toolColor == ToolColor.DarkRed)
                {
                    r = 136f / 255;
                    g = 0f / 255;
                    b = 21f / 255;
                }
				else if (toolColor == ToolColor.Gold)
				{
					r = 255f / 255;
					g = 201f / 255;
					b = 14f / 255;
				}
				else if (toolColor == ToolColor.Gray25) // no shape
				{
					r = 195f / 255;
					g = 195f / 255;
					b = 195f / 255;
				}
				else if (toolColor == ToolColor.Gray50 || toolColor == ToolColor.Gray50Outline) // shape
				{
					r = 0.5f;
					g = 0.5f;
					b = 0.5f;
				}
				else if (toolColor == ToolColor.Green || toolColor == ToolColor.GreenOutline) // shape
				{
					r = 34f / 255;
					g = 177f / 255;
					b = 76f / 255;
				}
				else if (toolColor == ToolColor.HighlighterGreen) // highlighter
				{
					r = 0f / 255;
					g = 255f / 255;
					b = 0f / 255;
					a = 0.5f;
				}
				else if (toolColor == ToolColor.HighlighterLavender) // highlighter
				{
					r = 255f / 255;
					g = 0.5f;
					b = 255f / 255;
					a = 0.5f;
				}
				else if (toolColor == ToolColor.HighlighterOrange) // highlighter
				{
					r = 255f / 255;
					g = 0.5f;
					b = 0f / 255;
					a = 0.5f;
				}
				else if (toolColor == ToolColor.HighlighterSkyBlue) // highlighter
				{
					r = 0.5f;
					g = 255f / 255;
					b = 255f / 255;
					a = 0.5f;
				}
				else if (toolColor == ToolColor.HighlighterYellow) // highlighter
				{
					r = 255f / 255;
					g = 255f / 255;
					b = 0f / 255;
					a = 0.5f;
				}
				else if (toolColor == ToolColor.Indigo || toolColor == ToolColor.IndigoOutline) // shape
				{
					r = 63f / 255;
					g = 72f / 255;
					b = 204f / 255;
				}
				else if (toolColor == ToolColor.Lavender) // no shape
				{
					r = 200f / 255;
					g = 191f / 255;
					b = 231f / 255;
				}
				else if (toolColor == ToolColor.LightTurquoise) // no shape
				{
					r = 153f / 255;
					g = 217f / 255;
					b = 234f / 255;
				}
				else if (toolColor == ToolColor.LightYellow) // no shape
				{
					r = 239f / 255;
					g = 228f / 255;
					b = 176f / 255;
				}
				else if (toolColor == ToolColor.Lime) // no shape
				{
					r = 181f / 255;
					g = 230f / 255;
					b = 29f / 255;
				}
                else if (toolColor == ToolColor.Orange || toolColor == ToolColor.OrangeOutline) // shape
                {
                    r = 255f / 255;
                    g = 0.5f;
                    b = 39f / 255;
                }
                else if (toolColor == ToolColor.Purple || toolColor == ToolColor.PurpleOutline) // shape
                {
                    r = 163f / 255;
                    g = 73f / 255;
                    b = 164f / 255;
                }
                else if (toolColor == ToolColor.Red || toolColor == ToolColor.RedOutline) // shape
                {
                    r = 237f / 255;
                    g = 28f / 255;
                    b = 36f / 255;
                }
                else if (toolColor == ToolColor.Rose) // no shape
                {
                    r = 255f / 255;
                    g = 174f / 255;
                    b = 201f / 255;
                }
                else if (toolColor == ToolColor.Turquoise) // no shape
                {
                    r = 0f / 255;
                    g = 162f / 255;
                    b = 232f / 255;
                }
                else if (toolColor == ToolColor.White || toolColor == ToolColor.WhiteOutline) // shape
                {
                    r = g = b = 255f / 255;
                }
                else if (toolColor == ToolColor.Yellow || toolColor == ToolColor.YellowOutline) // shape
                {
                    r = 255f / 255;
                    g = 245f / 255;
                    b = 0f / 255;
                }
                else if (toolColor == ToolColor.BlueGray) // no shape
                {
                    r = 112f / 255;
                    g = 146f / 255;
                    b = 190f / 255;
                }
                else // black (both pen color and outline) * brush black * default
                {
                    r = g = b = 0f;
                }
        }
    }
}
