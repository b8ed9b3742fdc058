/*
 * Defines the line tool: it has line color and size properties and no shape, defaults to Black at
 * Medium, and is linked to the LineColor and LineSize fields of annotation status messages.
 */
using garviNo.Device;
using garviNo.Device.DeviceMessages;
using Lightwave.Core.AnnotationTools.Properties;

namespace Lightwave.Core.AnnotationTools
{
    public class LineTool : AnnotationToolBase
    {
        /// <summary>
        /// Button id of the tool on its page. It is 0 when the parameterless constructor is used.
        /// </summary>
        ushort _buttonId = 0;

        public LineTool(
            garviNo.Device.ControlMap.PageId pageId, ushort buttonId,
            IDeviceTransceiver deviceMessenger)
            : base(pageId, deviceMessenger, new LineColorProperty(), new LineSizeProperty(), new NoShapeProperty())
        {
            _buttonId = buttonId;
            Init();
        }

        /// <summary>
        /// Sets PageId None, button id 0 and no transceiver. The tool can hold or copy settings,
        /// but every send is dropped.
        /// </summary>
        public LineTool()
            : base(garviNo.Device.ControlMap.PageId.None, null, new LineColorProperty(), new LineSizeProperty(),
                new NoShapeProperty())
        {
            Init();
        }

        public override AnnotationTool ToolType
        {
            get { return AnnotationTool.Line; }
        }

        public override ushort ButtonId
        {
            get { return _buttonId; }
        }

        public override void SetStatusMessageValues(AnnotationStateDeviceMessageBase statusMessage)
        {
            // Casts to byte, and UpdateFromStatusMessage casts back, so the values round-trip as
            // long as they fit in a byte.
            statusMessage.LineColor = (byte) ColorProperty.CurrentColor;
            statusMessage.LineSize = (byte) SizeProperty.CurrentSize;
        }

        public override void UpdateFromStatusMessage(AnnotationStateDeviceMessageBase statusMessage)
        {
            ColorProperty.CurrentColor = (ToolColor) statusMessage.LineColor;
            SizeProperty.CurrentSize = (Sizes) statusMessage.LineSize;
        }

        private void Init()
        {
            ColorProperty.CurrentColor = ToolColor.Black;
            SizeProperty.CurrentSize = Sizes.Medium;
        }
    }
}
