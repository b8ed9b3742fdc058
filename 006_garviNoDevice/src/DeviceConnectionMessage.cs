using System;
using System.Collections.Generic;
using garviNo.Cornerstone.Messaging;
using garviNo.Device.DeviceMessages;

namespace garviNo.Device
{
	/// <summary>
	/// Package a device connection event so that it can be easily routed on
	/// the workstation's event bus and/or the backplane.
	/// </summary>
	public class DeviceConnectionMessage : Message
	{
		/// <summary>
		/// Needs a parameterless constructor so the message can be created before its properties
		/// are set.
		/// </summary>
		public DeviceConnectionMessage() { }

		/// <summary>
		/// vendor id read from device usb descriptor
		/// </summary>
		public int Vid { get; set; }

		/// <summary>
		/// product id read from device usb descriptor
		/// </summary>
		public int Pid { get; set; }

		/// <summary>
		/// a serial number that uniquely identifies the device
		/// </summary>
		public string UniqueIdentifier { get; set; }

        public string FirmwareVersion { get; set; }

		public string FriendlyName { get; set; }

		/// <summary>
		/// Whether this is a connect or a disconnect is taken from this value, not from the message
		/// type.
		/// </summary>
		public ConnectionStatus ConnectionStatus { get; set; }

        public DeviceSubType DeviceSubType { get; set; }
		
		/// <summary>
		/// a short string indicating the active interface application
		/// </summary>
		public string DeviceType { get; set; }

		public DateTime LastConnectionDate { get; set; }

        public int Channel { get; set; }

        public string PowerLevel { get; set; }

		/// <summary>
		/// identifies the hub the device is connected through
		/// </summary>
		public string HubUniqueIdentifier { get; set; }

		/// <summary>
		/// May be null when no calibration data is sent with the message.
		/// </summary>
		public IList<CalibrationPoint> CalibrationPoints { get; set; }
	}
}
