// Stand-in for the UDisks daemon (udisks 1.x): one device object with the org.freedesktop.UDisks.Device
// properties its clients read (connection interface, serial, mount paths, whole drive or not).
using System;
using System.Collections.Generic;
using DBus;
using org.freedesktop.DBus;

namespace UDisksStandIn
{
    public class Device : Properties
    {
        public const string DeviceInterface = "org.freedesktop.UDisks.Device";

        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

        /// <summary>A mounted USB volume (a partition, not the whole drive) with its drive serial.</summary>
        public Device(int index, string serial, string mountPath)
        {
            Path = new ObjectPath("/org/freedesktop/UDisks/devices/usb" + index);
            _properties["DriveConnectionInterface"] = "usb";
            _properties["DriveSerial"] = serial;
            _properties["DeviceMountPaths"] = new[] { mountPath };
            _properties["DeviceIsDrive"] = false;
        }

        public ObjectPath Path { get; private set; }

        public object Get(string @interface, string propname)
        {
            object value;
            if (@interface == DeviceInterface && _properties.TryGetValue(propname, out value))
            {
                return value;
            }
            throw new ArgumentException("No property " + @interface + "." + propname);
        }

        public IDictionary<string, object> GetAll(string @interface)
        {
            return @interface == DeviceInterface ? new Dictionary<string, object>(_properties) : new Dictionary<string, object>();
        }

        public void Set(string @interface, string propname, object value)
        {
            throw new NotSupportedException("Device properties are read-only");
        }
    }
}
