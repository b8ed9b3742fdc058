/*
 * Defines the eraser tool: it has no color or shape, its eraser size property starts at Medium,
 * and it is linked to status messages only through the EraserSize field.
 */
using garviNo.Device;
using static garviNo.Device.ControlMap;
using garviNo.Device.DeviceMessages;
using Lightwave.Core.AnnotationTools.Properties;

namespace Lightwave.Core.AnnotationTools
{
    public class EraserTool : AnnotationToolBase
    {
        ushort _buttonId = 0;

        public EraserTool(
            PageId pageId,
            ushort buttonId,
            IDeviceTransceiver deviceMessenger)
            : base(pageId, deviceMessenger, new NoColorProperty(), new EraserSizeProperty(), new NoShapeProperty())
        {
            _buttonId = buttonId;
            Init();
        }

        /// <summary>
        /// Leaves PageId at None, button id at 0 and no transceiver, so every send from this tool
        /// is dropped. Its properties still hold and copy state.
        /// </summary>
        public EraserTool()
            : base(PageId.None, null, new NoColorProperty(), new EraserSizeProperty(), new NoShapeProperty())
        {
            Init();
        }

        public override AnnotationTool ToolType
        {
            get { return AnnotationTool.Eraser; }
        }

        public override ushort ButtonId
        {
            get { return _buttonId; }
        }

        public override void SetStatusMessageValues(AnnotationStateDeviceMessageBase statusMessage)
        {
            // Stores the Sizes value as a byte, and UpdateFromStatusMessage casts it back, so the
            // pair round-trips any size that fits in a byte.
            statusMessage.EraserSize = (byte) SizeProperty.CurrentSize;
        }

        public override void UpdateFromStatusMessage(AnnotationStateDeviceMessageBase statusMessage)
        {
            SizeProperty.CurrentSize = (Sizes) statusMessage.EraserSize;
        }

        /// <summary>
        /// Runs from both constructors, so every eraser starts at Medium, a width of 31.
        /// </summary>
        private void Init()
        {
            SizeProperty.CurrentSize = Sizes.Medium;
        }
    }
}
