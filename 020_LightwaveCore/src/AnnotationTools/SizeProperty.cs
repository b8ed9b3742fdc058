/*
 * Base for tool width settings: it holds a current Sizes value, has subclasses report a width and
 * which size pickers apply, and copies the size to another property.
 */
using static garviNo.Device.ControlMap;
using garviNo.Device.DeviceMessages;

namespace Lightwave.Core.AnnotationTools
{
    public abstract class SizeProperty : MappedProperty
    {
        public virtual Sizes CurrentSize { get; set; }

        public abstract bool AllowBrushSizeSelection { get; }
        public abstract bool AllowRoundBrushSizeSelection { get; }
        public abstract int Width { get; }

        public virtual void CopyTo(SizeProperty other)
        {
            other.CurrentSize = CurrentSize;
        }
    }
}
