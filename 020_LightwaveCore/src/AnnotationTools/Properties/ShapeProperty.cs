/*
 * Holds the current shape for shape tools and maps it to and from the shape page's button ids.
 * ButtonId is derived from CurrentShape on every read. Four shapes have buttons; None or any other
 * value maps to Unmapped.
 */
using static garviNo.Device.ControlMap;

namespace Lightwave.Core.AnnotationTools.Properties
{
    public class ShapeProperty : MappedProperty
    {
        public override PageId PageId => PageId.ShapeProperty;

        /// <summary>
        /// The common ushort ButtonId. Maps to PageId's ButtonTable.
        /// </summary>
        public override ushort ButtonId => GetButtonIdFromShape(CurrentShape);

        public virtual Shapes CurrentShape { get; set; }
        public virtual bool AllowShapeSelection { get { return true; } }

        /// <summary>
        /// Copies only the shape; color and size are copied by their own CopyTo methods.
        /// </summary>
        public void CopyTo(ShapeProperty other)
        {
            other.CurrentShape = CurrentShape;
        }

        /// <summary>
        /// Names differ between the two enums: Oval maps to the Circle button and Rectangle to the
        /// Square button. Match by case here, not by member name.
        /// </summary>
        public static ushort GetButtonIdFromShape(Shapes shape)
        {
            ushort buttonId = (ushort)ShapeButtonId.Unmapped;
            switch (shape)
            {
                case Shapes.Oval:
                    buttonId = (ushort)ShapeButtonId.Circle;
                    break;
                case Shapes.Rectangle:
                    buttonId = (ushort)ShapeButtonId.Square;
                    break;
                case Shapes.RightTriangle:
                    buttonId = (ushort)ShapeButtonId.RightTriangle;
                    break;
                case Shapes.Triangle:
                    buttonId = (ushort)ShapeButtonId.Triangle;
                    break;
            }

            return buttonId;
        }

        /// <summary>
        /// Inverse of GetButtonIdFromShape; ids without a case, including Unmapped, give
        /// Shapes.None.
        /// </summary>
        public static Shapes GetShapeFromButtonId(ShapeButtonId buttonId)
        {
            Shapes shape = Shapes.None;
            switch (buttonId)
            {
                case ShapeButtonId.Circle:
                    shape = Shapes.Oval;
                    break;
                case ShapeButtonId.Square:
                    shape = Shapes.Rectangle;
                    break;
                case ShapeButtonId.RightTriangle:
                    shape = Shapes.RightTriangle;
                    break;
                case ShapeButtonId.Triangle:
                    shape = Shapes.Triangle;
                    break;
            }

            return shape;
        }
    }
}
