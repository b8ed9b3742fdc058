/*
 * Holds the state every annotation tool shares: the page it lives on, a device transceiver, and
 * the color, size and shape property objects that the subclass constructor supplies. Each property
 * turns its current value into a button-click message. SendMessages sends the tool's own button
 * click, then the color, size and shape clicks, all through one filtered send. Subclasses supply
 * the tool's button id and decide how their values move to and from annotation status messages.
 */
using garviNo.Device;
using static garviNo.Device.ControlMap;
using garviNo.Device.DeviceMessages;
using Lightwave.Core.AnnotationTools.Properties;

namespace Lightwave.Core.AnnotationTools
{
    public abstract class AnnotationToolBase
    {
        /// <summary>
        /// Null for tools built with a parameterless constructor, and then SendMessage sends
        /// nothing.
        /// </summary>
        protected IDeviceTransceiver DeviceMessenger;

        private ColorProperty colorProperty;
        private SizeProperty sizeProperty;
        private ShapeProperty shapeProperty;

        public abstract AnnotationTool ToolType { get; }

        public abstract ushort ButtonId { get; }

        public abstract void SetStatusMessageValues(AnnotationStateDeviceMessageBase statusMessage);

        public abstract void UpdateFromStatusMessage(AnnotationStateDeviceMessageBase statusMessage);

        protected AnnotationToolBase(PageId pageId,
            IDeviceTransceiver deviceMessenger,
            ColorProperty colorProperty,
            SizeProperty sizeProperty,
            ShapeProperty shapeProperty)
        {
            PageId = pageId;
            DeviceMessenger = deviceMessenger;
            this.colorProperty = colorProperty;
            this.sizeProperty = sizeProperty;
            this.shapeProperty = shapeProperty;
        }

        public PageId PageId { get; private set; }

        public ColorProperty ColorProperty
        {
            get { return colorProperty; }
        }

        public SizeProperty SizeProperty
        {
            get { return sizeProperty; }
        }

        public ShapeProperty ShapeProperty
        {
            get { return shapeProperty; }
        }

        /// <summary>
        /// The tool click goes first, then its settings. A message that SendMessage rejects is
        /// skipped, and the rest still go out.
        /// </summary>
        public void SendMessages()
        {
            SendToolMessage();
            SendColorMessage();
            SendSizeMessage();
            SendShapeMessage();
        }

        public void SendColorMessage()
        {
            SendMessage(colorProperty.GetMessage());
        }

        public void SendSizeMessage()
        {
            SendMessage(sizeProperty.GetMessage());
        }

        public void SendShapeMessage()
        {
            SendMessage(shapeProperty.GetMessage());
        }

        public void SendToolMessage()
        {
            var message = new ButtonClickDeviceMessage { PageId = PageId, ButtonId = ButtonId };
            SendMessage(message);
        }

        protected void SendMessage(ButtonClickDeviceMessage message)
        {
            // Drops the send when there is no transceiver, when the message is null (as
            // NoShapeProperty returns), or when the button id is 0, which the size and color
            // lookups return for unmapped values.
            if (DeviceMessenger != null && message != null && message.ButtonId != 0)
            {
                DeviceMessenger.SendMessage(message);
            }
        }

        /// <summary>
        /// Hands each of this tool's three properties to its counterpart in other through the
        /// property's CopyTo. The base version leaves other's PageId, button id and transceiver
        /// unchanged.
        /// </summary>
        public virtual void CopyTo(AnnotationToolBase other)
        {
            colorProperty.CopyTo(other.colorProperty);
            sizeProperty.CopyTo(other.sizeProperty);
            shapeProperty.CopyTo(other.shapeProperty);
        }
    }
}
