/*
 * Defines the highlighter tool: it has highlighter color and size properties and no shape,
 * defaults to HighlighterYellow at Medium, and is linked to the HighlighterColor and
 * HighlighterSize fields of annotation status messages.
 */
using garviNo.Device;
using garviNo.Device.DeviceMessages;
using Lightwave.Core.AnnotationTools.Properties;

namespace Lightwave.Core.AnnotationTools
{
    public class HighlighterTool : AnnotationToolBase
    {
        /// <summary>
        /// Button id of this tool on its page. It stays 0 when the parameterless constructor is
        /// used.
        /// </summary>
        ushort _buttonId = 0;

        public HighlighterTool(
            garviNo.Device.ControlMap.PageId pageId, ushort buttonId,
            IDeviceTransceiver deviceMessenger)
            : base(pageId, deviceMessenger, new HighlighterColorProperty(), new HighlighterSizeProperty(),
                new NoShapeProperty())
        {
            _buttonId = buttonId;
            Init();
        }

        /// <summary>
        /// Builds a tool with PageId None, button id 0 and no transceiver, so nothing it sends
        /// reaches a device.
        /// </summary>
        public HighlighterTool()
            : base(garviNo.Device.ControlMap.PageId.None, null, new HighlighterColorProperty(),
                new HighlighterSizeProperty(), new NoShapeProperty())
        {
            Init();
        }

        public override AnnotationTool ToolType
        {
            get { return AnnotationTool.Highlighter; }
        }

        public override ushort ButtonId
        {
            get { return _buttonId; }
        }

        public override void SetStatusMessageValues(AnnotationStateDeviceMessageBase statusMessage)
        {
            // Enum values travel as bytes. UpdateFromStatusMessage casts them straight back with
            // no range check, so an unknown byte becomes an unlisted color that maps to button id
            // 0.
            statusMessage.HighlighterColor = (byte) ColorProperty.CurrentColor;
            statusMessage.HighlighterSize = (byte) SizeProperty.CurrentSize;
        }

        public override void UpdateFromStatusMessage(AnnotationStateDeviceMessageBase statusMessage)
        {
            ColorProperty.CurrentColor = (ToolColor) statusMessage.HighlighterColor;
            SizeProperty.CurrentSize = (Sizes) statusMessage.HighlighterSize;
        }

        private void Init()
        {
            ColorProperty.CurrentColor = ToolColor.HighlighterYellow;
            SizeProperty.CurrentSize = Sizes.Medium;
        }
    }
}
