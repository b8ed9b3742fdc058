using System;
using DBus;

namespace UDisk
{
    /// <summary>
    /// The UDisks daemon's D-Bus interface (org.freedesktop.UDisks on the system bus), with the
    /// members LinuxLicenseUtils uses: the devices it lists and the signals for devices, expanders
    /// and adapters coming and going.
    /// </summary>
    [Interface("org.freedesktop.UDisks")]
    public interface UDisks
    {
        /// <summary>The object paths of all devices.</summary>
        string[] EnumerateDevices();

        event Action<ObjectPath> DeviceAdded;

        event Action<ObjectPath> DeviceRemoved;

        event Action<string> ExpanderAdded;

        event Action<string> AdapterAdded;
    }
}
