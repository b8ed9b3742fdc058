/*
 * Builds the pen annotation tool from a pen color property, a pen size property and a shape
 * property that offers no shapes. It keeps color and size in step with device status messages.
 * Both constructors end in Init, so a new pen always starts BlueGray and Small. The parameterless
 * constructor leaves the page unmapped, the messenger null and the button id 0.
 */
using static garviNo.Device.ControlMap;
using garviNo.Device;
using Lightwave.Core.AnnotationTools.Properties;
using garviNo.Device.DeviceMessages;

namespace Lightwave.Core.AnnotationTools
{
    public class PenTool : AnnotationToolBase
    {
        private ushort _buttonId = 0;

        #region "AnnotationToolBase"

        /// <summary>
        /// Pen tool constructor.
        /// </summary>
        public PenTool(PageId pageId, ushort buttonId, IDeviceTransceiver deviceMessenger)
            : base(pageId, deviceMessenger, new PenColorProperty(), new PenSizeProperty(), new NoShapeProperty())
        {
            _buttonId = buttonId;
            // Init runs after the base constructor, so ColorProperty and SizeProperty are already
            // in place when the defaults are written.
            Init();
        }
        /// <summary>
        /// Empty pen Tool constructor.
        /// </summary>
        public PenTool()
            : base(PageId.Unmapped, null, new PenColorProperty(), new PenSizeProperty(), new NoShapeProperty())
        {
            Init();
        }

        /// <summary>
        /// The enum type of this tool.
        /// </summary>
        public override AnnotationTool ToolType
        {
            get { return AnnotationTool.Pen; }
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
            // Writes the enum values as bytes into the pen fields of the message.
            // UpdateFromStatusMessage reads the same two fields back, so the pair round-trips any
            // value that fits in a byte.
            statusMessage.PenColor = (byte)ColorProperty.CurrentColor;
            statusMessage.PenSize = (byte)SizeProperty.CurrentSize;
        }
        public override void UpdateFromStatusMessage(AnnotationStateDeviceMessageBase statusMessage)
        {
            // The byte is cast without a range check, so a value with no ToolColor member is
            // stored as it is.
            ColorProperty.CurrentColor = (ToolColor)statusMessage.PenColor;
            SizeProperty.CurrentSize = (Sizes)statusMessage.PenSize;
        }

        private void Init()
        {
            ColorProperty.CurrentColor = ToolColor.BlueGray;
            SizeProperty.CurrentSize = Sizes.Small;
        }

        #endregion "AnnotationToolBase"
    }
}
