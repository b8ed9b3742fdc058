// Stand-in for the UDisks daemon (udisks 1.x): the daemon's D-Bus interface, as its clients call it.
using System;
using DBus;

namespace UDisksStandIn
{
    [Interface("org.freedesktop.UDisks")]
    public interface IUDisks
    {
        string[] EnumerateDevices();

        event Action<ObjectPath> DeviceAdded;

        event Action<ObjectPath> DeviceRemoved;

        event Action<string> ExpanderAdded;

        event Action<string> AdapterAdded;
    }
}
