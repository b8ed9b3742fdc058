/*
 * Shape property for tools without shapes: CurrentShape always reads Shapes.None, assignments are
 * discarded, and shape selection is off.
 */
using static garviNo.Device.ControlMap;
using garviNo.Device.DeviceMessages;
using Lightwave.Core.AnnotationTools;

namespace Lightwave.Core.AnnotationTools.Properties
{
    public class NoShapeProperty : ShapeProperty
    {
        public override PageId PageId
        {
            get { return default(PageId); }
        }

        public override ushort ButtonId
        {
            get { return 0; }
        }

        public override Shapes CurrentShape
        {
            get { return Shapes.None; }
            set { /* nada... */ }
        }

        public override bool AllowShapeSelection
        {
            get { return false; }
        }

        /// <summary>
        /// Null instead of a click message. AnnotationToolBase.SendMessage skips null, so
        /// SendMessages sends no shape click.
        /// </summary>
        public override ButtonClickDeviceMessage GetMessage()
        {
            return null;
        }
    }
}
