// Stand-in for the UDisks daemon (udisks 1.x): takes the name org.freedesktop.UDisks on the system bus
// (DBUS_SYSTEM_BUS_ADDRESS, a private bus in scripts/udisks-bus.sh) and answers until it is stopped.
// Each argument SERIAL=MOUNTPATH adds a mounted USB volume.
using System;
using System.Collections.Generic;
using DBus;
using org.freedesktop.DBus;

namespace UDisksStandIn
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            List<Device> devices = new List<Device>();
            foreach (string arg in args)
            {
                string[] parts = arg.Split(new[] { '=' }, 2);
                if (parts.Length != 2)
                {
                    Console.Error.WriteLine("usage: UDisksStandIn.exe [SERIAL=MOUNTPATH ...]");
                    return 2;
                }
                devices.Add(new Device(devices.Count, parts[0], parts[1]));
            }

            Bus bus = Bus.System;
            foreach (Device device in devices)
            {
                bus.Register(device.Path, device);
            }
            bus.Register(new ObjectPath("/org/freedesktop/UDisks"), new Daemon(devices));
            if (bus.RequestName("org.freedesktop.UDisks") != RequestNameReply.PrimaryOwner)
            {
                Console.Error.WriteLine("org.freedesktop.UDisks is already taken");
                return 1;
            }
            Console.WriteLine("UDisks stand-in: " + devices.Count + " USB volume(s)");
            while (true)
            {
                bus.Iterate();
            }
        }
    }
}
