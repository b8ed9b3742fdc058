/*
 * Builds the shape annotation tool from a shape color property, a size property with no sizes and
 * a shape property. It keeps color and shape in step with device status messages. Both
 * constructors end in Init, so a new shape tool starts as an outlined black rectangle. The
 * parameterless constructor leaves the page unmapped, the messenger null and the button id 0.
 */
using static garviNo.Device.ControlMap;
using garviNo.Device;
using Lightwave.Core.AnnotationTools.Properties;
using garviNo.Device.DeviceMessages;

namespace Lightwave.Core.AnnotationTools
{
    public class ShapeTool : AnnotationToolBase
    {
        private ushort _buttonId = 0;

        #region "AnnotationToolBase"

        /// <summary>
        /// Shape tool constructor.
        /// </summary>
        public ShapeTool(PageId pageId, ushort buttonId, IDeviceTransceiver deviceMessenger)
            : base(pageId, deviceMessenger, new ShapeColorProperty(), new NoSizeProperty(), new ShapeProperty())
        {
            _buttonId = buttonId;
            Init();
        }
        /// <summary>
        /// Empty shape Tool constructor.
        /// </summary>
        public ShapeTool()
            : base(PageId.Unmapped, null, new ShapeColorProperty(), new NoSizeProperty(), new ShapeProperty())
        {
            Init();
        }

        /// <summary>
        /// The enum type of this tool.
        /// </summary>
        public override AnnotationTool ToolType
        {
            get { return AnnotationTool.Shape; }
        }

        /// <summary>
        /// The common ushort ButtonId.
        /// </summary>
        public override ushort ButtonId
        {
            get { return _buttonId; }
        }

        public override void SetStatusMessageValues(AnnotationStateDeviceMessageBase statusMessage)
        {
            // Writes ShapeColor and Shape only; the pen fields of the message are left to PenTool.
            statusMessage.ShapeColor = (byte)ColorProperty.CurrentColor;
            statusMessage.Shape = (byte)ShapeProperty.CurrentShape;
        }
        public override void UpdateFromStatusMessage(AnnotationStateDeviceMessageBase statusMessage)
        {
            // When the color property is a ShapeColorProperty, this assignment re-derives
            // IsOutline from the received value. The outline state therefore needs no message
            // field of its own.
            ColorProperty.CurrentColor = (ToolColor)statusMessage.ShapeColor;
            ShapeProperty.CurrentShape = (Shapes)statusMessage.Shape;
        }

        private void Init()
        {
            // BlackOutline also turns IsOutline on through the ShapeColorProperty setter.
            ColorProperty.CurrentColor = ToolColor.BlackOutline;
            ShapeProperty.CurrentShape = Shapes.Rectangle;
        }

        #endregion "AnnotationToolBase"
    }
}
