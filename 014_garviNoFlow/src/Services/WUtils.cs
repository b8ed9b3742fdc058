/*
 * Builds one list of attached devices from the serial ports plus USB and HID entries found by two
 * WMI queries. getConnectedDevices takes the serial port map first, then appends what
 * getEIHIDDevices returns. The WMI scan runs under a shared lock because it reads and rewrites a
 * static receiver id, which is stamped onto each matching device as its serial number.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.IO.Ports;

using log4net;
using FlowDomain;
using garviNo.FlowUtils.Services;

namespace garviNo.Flow.Services
{
    public static class WUtils
    {
        /// <summary>
        /// Holds the id of the receiver entry matched most recently, and keeps it across calls. A
        /// device listed before any receiver in a scan gets the id left from an earlier scan, or
        /// null if none was ever seen.
        /// </summary>
        private static string lastEIReceiverId = null;

        /// <summary>
        /// Shared monitor for getEIHIDDevices; any other code that locks this same object waits for
        /// a scan and also blocks it.
        /// </summary>
        public static string @lock = "MY LOCK";
        public static List<FlowDevice> getConnectedDevices()
        {
            List<FlowDevice> connectedDevices = new List<FlowDevice>();
            // Only the dictionary values are kept, in its enumeration order.
            Dictionary<string, FlowDevice> foundSerialPorts = URLUtils.BuildPortNameHash(new List<string>(SerialPort.GetPortNames()), "FTSER2K");

            foreach (KeyValuePair<string,FlowDevice> device in foundSerialPorts)
            {
                connectedDevices.Add(device.Value);
            }
            connectedDevices.AddRange(getEIHIDDevices());
            return connectedDevices;
        }

        public static List<FlowDevice> getEIHIDDevices()
        {
            List<FlowDevice> connectedDevices = new List<FlowDevice>();

            lock (@lock)
            {
                try
                {
                    // Receiver device is only recognized as VID_078C&PID_0700, solution on C# is a bit harder
                    ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_PnPEntity where Status = 'OK'");
                    ManagementObjectCollection collection = searcher.Get();
                    using (ManagementObjectCollection.ManagementObjectEnumerator enumerator = collection.GetEnumerator())
                    {

                        while (enumerator.MoveNext())
                        {
                            ManagementObject queryObj = (ManagementObject)enumerator.Current;

                            // A missing DeviceId makes ToString throw; the empty catch then ends
                            // this query and keeps the devices already added.
                            string address = queryObj["DeviceId"].ToString();

                            if (address.ToString().ToUpper().IndexOf("USB\\VID_078C&PID_0700") > -1)
                            {
                                String id = address.ToString().ToUpper();
                                // Skips the 21-character match plus one separator. For
                                // USB\VID_078C&PID_0700\AB12 the result is 0700AB12.
                                lastEIReceiverId = "0700" + id.Substring(id.IndexOf("USB\\VID_078C&PID_0700") + 22);
                            }

                            // Each HID entry takes the receiver id seen up to this point in
                            // enumeration order.
                            if (address.ToString().ToUpper().IndexOf("HID\\VID_078C") > -1)
                            {
                                FlowDevice device = new FlowDevice();
                                device.address = address;
                                device.name = "CPS RF";
                                device.DeviceInfo.Type = FlowDeviceType.Cpsrf;
                                device.serialNumber = lastEIReceiverId;

                                connectedDevices.Add(device);
                            }
                        }
                    }

                    searcher.Dispose();
                    searcher = null;
                }
                catch (Exception e)
                {
                }

                try
                {
                    // This query has no status filter, and its failure is caught on its own so the
                    // first query's results stay.
                    ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_PnPDevice");
                    ManagementObjectCollection collection = searcher.Get();
                    using (ManagementObjectCollection.ManagementObjectEnumerator enumerator = collection.GetEnumerator())
                    {

                        while (enumerator.MoveNext())
                        {
                            ManagementObject queryObj = (ManagementObject)enumerator.Current;

                            // SystemElement is a WMI object path, in which backslashes appear
                            // doubled; the four-backslash literals below match that.
                            string address = queryObj["SystemElement"].ToString();

                            if (address.ToString().ToUpper().IndexOf("USB\\\\VID_078C&PID_0604") > -1)
                            {
                                String id = address.ToString().ToUpper();
                                // Skips the 22-character match and 5 more characters, then takes
                                // 6. A shorter path makes Substring throw, and the catch drops the
                                // rest of this query.
                                lastEIReceiverId = "0604" + id.Substring(id.IndexOf("USB\\\\VID_078C&PID_0604") + 27, 6);
                            }

                            // Every matching entry, including the receiver itself, is added as PRS
                            // with the current receiver id.
                            if (address.ToString().ToUpper().IndexOf("USB\\\\VID_078C") > -1)
                            {
                                FlowDevice device = new FlowDevice();
                                device.address = address;

                                device.name = "PRS";
                                device.DeviceInfo.Type = FlowDeviceType.CPS;
                                device.serialNumber = lastEIReceiverId;

                                connectedDevices.Add(device);
                            }
                        }
                    }

                    searcher.Dispose();
                    searcher = null;
                }
                catch (Exception e)
                {
                }
            }
            return connectedDevices;
        }
    }
}
