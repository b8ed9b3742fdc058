/*
 * Base for a tool setting tied to one page button. GetMessage builds a click message from the
 * subclass's PageId and ButtonId, both read at call time.
 */
using static garviNo.Device.ControlMap;
using garviNo.Device.DeviceMessages;

namespace Lightwave.Core.AnnotationTools
{
    public abstract class MappedProperty
    {
        public abstract PageId PageId { get; }
        public abstract ushort ButtonId { get; }

        public virtual ButtonClickDeviceMessage GetMessage()
        {
            return new ButtonClickDeviceMessage { PageId = PageId, ButtonId = ButtonId} ;
        }
    }
}
