/*
 * Builds the pointer tool, which has no color, size or shape. It receives the No* properties and
 * leaves device status messages untouched in both directions. Unlike the pen and shape tools it
 * has no Init step; NoColorProperty would report None whatever color was assigned.
 */
using static garviNo.Device.ControlMap;
using garviNo.Device;
using Lightwave.Core.AnnotationTools.Properties;
using garviNo.Device.DeviceMessages;

namespace Lightwave.Core.AnnotationTools
{
    public class PointerTool : AnnotationToolBase
    {
        ushort _buttonId = 0;

        #region "AnnotationToolBase"

        /// <summary>
        /// Pointer tool constructor.
        /// </summary>
        public PointerTool(PageId pageId, ushort buttonId, IDeviceTransceiver deviceMessenger)
            : base(pageId, deviceMessenger, new NoColorProperty(), new NoSizeProperty(), new NoShapeProperty())
        {
            _buttonId = buttonId;
        }
        /// <summary>
        /// Empty pointer Tool constructor.
        /// </summary>
        public PointerTool()
            : base(PageId.Unmapped, null, new NoColorProperty(), new NoSizeProperty(), new NoShapeProperty())
        {
        }

        /// <summary>
        /// The enum type of this tool.
        /// </summary>
        public override AnnotationTool ToolType
        {
            get { return AnnotationTool.Pointer; }
        }

        /// <summary>
        /// The common ushort ButtonId.
        /// </summary>
        public override ushort ButtonId
        {
            get { return _buttonId; }
        }

        /// <summary>
        /// Empty, and UpdateFromStatusMessage below is empty as well. The pointer contributes no
        /// fields to a status message and takes none from it, so its state never changes through
        /// messages.
        /// </summary>
        public override void SetStatusMessageValues(AnnotationStateDeviceMessageBase statusMessage)
        {
        }
        public override void UpdateFromStatusMessage(AnnotationStateDeviceMessageBase statusMessage)
        {
        }

        #endregion "AnnotationToolBase"
    }
}
