using System;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.Configuration;

namespace garviNo.Cornerstone.Domain.Entities
{
    /// <summary>
    /// Common fields of a connected hardware device, including its USB vendor and product ids.
    /// </summary>
    public interface IDeviceEntity : IEntity
    {
        /// <summary>
        /// Gets/sets the Device VID as per USB identification standard values
        /// </summary>
        int Vid { get; set; }

        /// <summary>
        /// Gets/sets the device PID as per USB identification standard values
        /// </summary>
        int Pid { get; set; }

        /// <summary>
        /// Gets/sets the unique device identification
        /// </summary>
        string UniqueIdentifier { get; set; }

        /// <summary>
        /// Gets/sets the device firmware version
        /// </summary>
        string FirmwareVersion { get; set; }

        /// <summary>
        /// Gets/sets the value indicating whether or not a firmware update is available for the device
        /// </summary>
        bool FirmwareUpdateAvailable { get; set; }

        /// <summary>
        /// Gets/sets the name users have assigned to the device.
        /// </summary>
        string FriendlyName { get; set; }

        /// <summary>
        /// Gets/sets the device last connection date and time.
        /// </summary>
        DateTime LastConnectionDate { get; set; }

        /// <summary>
        /// Gets/sets the type of connection.
        /// </summary>
        ConnectionStatus ConnectionStatus { get; set; }

        /// <summary>
        /// Gets/sets the device type.
        /// </summary>
        string DeviceType { get; set; }

        /// <summary>
        /// Gets/sets the device sub type.
        /// </summary>
        string DeviceSubType { get; set; }

        /// <summary>
        /// Gets whether the device channel can be edited.
        /// </summary>
        bool CanEditChannel { get; }
    }

    /// <summary>
    /// Represents the connection state of a device.
    /// </summary>
    public enum ConnectionStatus { NotConnected, ConnectedUSB, ConnectedRF, Connected, NA }
}
