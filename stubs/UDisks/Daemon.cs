// Stand-in for the UDisks daemon (udisks 1.x): the object /org/freedesktop/UDisks, which lists the
// devices and answers its own properties (DaemonVersion).
using System;
using System.Collections.Generic;
using System.Linq;
using DBus;
using org.freedesktop.DBus;

namespace UDisksStandIn
{
    public class Daemon : IUDisks, Properties
    {
        public const string Version = "1.0.5";

        private readonly List<Device> _devices;

        public Daemon(List<Device> devices)
        {
            _devices = devices;
        }

        public event Action<ObjectPath> DeviceAdded;

        public event Action<ObjectPath> DeviceRemoved;

        public event Action<string> ExpanderAdded;

        public event Action<string> AdapterAdded;

        public string[] EnumerateDevices()
        {
            return _devices.Select(d => d.Path.ToString()).ToArray();
        }

        public object Get(string @interface, string propname)
        {
            if (@interface == "org.freedesktop.UDisks" && propname == "DaemonVersion")
            {
                return Version;
            }
            throw new ArgumentException("No property " + @interface + "." + propname);
        }

        /// <summary>
        /// GetAll ignores the interface and gives only a fixed DaemonVersion, while the UDisks 1.x
        /// daemon reports its real version and more properties, such as DaemonIsInhibited.
        /// </summary>
        public IDictionary<string, object> GetAll(string @interface)
        {
            return new Dictionary<string, object> { { "DaemonVersion", Version } };
        }

        public void Set(string @interface, string propname, object value)
        {
            throw new NotSupportedException("The daemon's properties are read-only");
        }
    }
}
