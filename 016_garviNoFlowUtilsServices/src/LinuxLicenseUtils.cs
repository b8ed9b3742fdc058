/*
 * Tracks USB volumes through the UDisks D-Bus service for licensing and derives a host hardware
 * id. The constructor starts a background thread that binds to UDisks, subscribes to device added
 * and removed signals, and then polls the daemon once a second until shutdownStarted is set.
 * GetUsbDevices lists mounted USB volumes and records their object paths. Removing a recorded
 * path, or adding any non-drive device, triggers a new license request. The disks proxy doubles as
 * the lock shared by the signal handlers and GetUsbDevices.
 */
using System;
using System.Net.NetworkInformation;
using System.Threading;
using System.IO;
using System.Collections.Generic;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Utility;
using garviNo.FlowUtils.Services;
using garviNo.Flow.Services;
using UDisk;
using org.freedesktop.DBus;
using DBus;

namespace garviNo.FlowUtils.Services
{
    public class LinuxLicenseUtils : ILicenseUtils
    {
		private static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(LinuxLicenseUtils));
		private UDisks disks;
		/// <summary>
		/// Holds the object paths seen by the last GetUsbDevices call, one per mount path, so a
		/// device mounted twice is listed twice; it is null until that first call.
		/// </summary>
		private List<string> volumesOP;
		/// <summary>
		/// Setting this true ends the polling loop on the D-Bus thread within about a second.
		/// </summary>
		public bool shutdownStarted = false;

		public LinuxLicenseUtils()
		{
			log.Info("Starting LinuxLicenseUtils ...");
			Thread dbusClientThread = new Thread(startDBusClient);
			dbusClientThread.Start();
			// GetUsbDevices locks on disks, so the constructor returns once the thread has it.
			while (disks == null && dbusClientThread.IsAlive) Thread.Sleep(10);
		}

		private void startDBusClient()
		{
			log.Debug("DBusClient started");
			disks = Bus.System.GetObject<UDisk.UDisks>("org.freedesktop.UDisks", new ObjectPath("/org/freedesktop/UDisks"));
			Properties p = Bus.System.GetObject<Properties>("org.freedesktop.UDisks", new ObjectPath("/org/freedesktop/UDisks"));
			Console.WriteLine("UDisks version: " + p.Get("org.freedesktop.UDisks", "DaemonVersion"));
			disks.DeviceAdded += dbus_deviceAdded;
			disks.DeviceRemoved += dbus_deviceRemoved;
			disks.ExpanderAdded += delegate(string op) { Console.WriteLine ("Exander added"); };
			disks.AdapterAdded += delegate(string op) { Console.WriteLine ("Adapter added"); };


			// This loop keeps the thread alive after setup; it reads DaemonVersion each second and
			// discards the result.
			for (; !shutdownStarted; )
			{
				Thread.Sleep(1000);
				p.Get("org.freedesktop.UDisks", "DaemonVersion");
			}
		}


		/// <summary>
		/// Whole drives, and devices whose DeviceIsDrive property cannot be read, are ignored. Any
		/// other device causes a license request, made after the lock is released.
		/// </summary>
		private void dbus_deviceAdded(ObjectPath op)
		{
			log.Debug(string.Format("device {0} added", op.ToString()));
			lock(disks)
			{
			try
			{
				Properties dsk0 = Bus.System.GetObject<Properties>("org.freedesktop.UDisks", op);
				System.Boolean isDrive = (System.Boolean)dsk0.Get("org.freedesktop.UDisks.Device", "DeviceIsDrive");
				if (isDrive)
				{
					log.Debug(string.Format("{0} is NOT a USB volume", op.ToString()));
					return;
				}
			}
			catch (Exception)
			{
				log.Debug(string.Format("{0} is NOT a USB volume", op.ToString()));
				return;
			}
			}
			log.Debug(string.Format("{0} is a USB volume", op.ToString()));
			ApplicationContainer.Instance.ResolveConcrete<FlowLicenseManager>().RequestLicense();
		}

		private void dbus_deviceRemoved(ObjectPath op)
		{
			lock(disks)
			{
			log.Debug(string.Format("device {0} removed", op.ToString()));
			// Only paths recorded by GetUsbDevices count, so removals before the first listing, or
			// of non-USB devices, are ignored.
			if (wasPathRegistered(op.ToString()))
			{
				volumesOP.Remove(op.ToString());
				ApplicationContainer.Instance.ResolveConcrete<FlowLicenseManager>().RequestLicense();
			}
			}
		}

		private bool wasPathRegistered(string path)
		{
			if (this.volumesOP == null)
				return false;
			foreach (string p in volumesOP)
				if (p==path)
					return true;
			return false;
		}

		public List<FlowDomain.UsbVolumeInfo> GetUsbDevices()
		{
			List<FlowDomain.UsbVolumeInfo> list = new List<FlowDomain.UsbVolumeInfo>();
			lock(disks)
			{
			// volumesOP is replaced on every call, so removal tracking reflects only the latest
			// listing.
			volumesOP = new List<string>();
			foreach (string device in disks.EnumerateDevices())
			{
				Console.WriteLine(device);
				try
				{
					Properties dsk0 = Bus.System.GetObject<Properties>("org.freedesktop.UDisks", new ObjectPath(device));
					String diskConnection = (String)dsk0.Get("org.freedesktop.UDisks.Device", "DriveConnectionInterface");
					// Devices whose connection is not usb, or whose properties fail to load, are
					// skipped; an unmounted USB device has no mount paths and adds nothing.
					if (diskConnection == "usb")
					{
						String[] mountedPath = (String[])dsk0.Get("org.freedesktop.UDisks.Device", "DeviceMountPaths");
						foreach (string path in mountedPath)
						{
							FlowDomain.UsbVolumeInfo usbVolumeInfo = new FlowDomain.UsbVolumeInfo();
							usbVolumeInfo.DeviceHardwareId = (String)dsk0.Get("org.freedesktop.UDisks.Device", "DriveSerial");
							usbVolumeInfo.DevicePath = path;
							list.Add(usbVolumeInfo);
							volumesOP.Add(device);
						}
					}
				}
				catch (Exception)
				{
					Console.WriteLine("Could not open device: {0}", device);
				}
			}
			}

			return list;
		}

		/// <summary>
		/// Uses the physical address of the last present Ethernet or Wi-Fi interface. If that gives
		/// fewer than six characters, it falls back to an id stored in the Flow.ico data file. It
		/// creates and saves a new id when that file is missing or too short.
		/// </summary>
		public string GetHostHardwareId()
		{
			string id = null;
			foreach (NetworkInterface n in NetworkInterface.GetAllNetworkInterfaces())
			{
				NetworkInterfaceType type = n.NetworkInterfaceType;
				if (n.OperationalStatus != OperationalStatus.NotPresent)
				{
					if (type == NetworkInterfaceType.Ethernet || type == NetworkInterfaceType.Ethernet3Megabit || type == NetworkInterfaceType.FastEthernetFx || type == NetworkInterfaceType.FastEthernetT || type == NetworkInterfaceType.GigabitEthernet || type == NetworkInterfaceType.Wireless80211)
					{
						try {
							// The address string is hex digits without separators, for example
							// twelve characters for a six-byte address; later interfaces overwrite
							// earlier ones.
							id = n.GetPhysicalAddress().ToString();
						}
						catch (Exception ex){
							log.Info ("Unable to get physical address of NIC - skipping [" + ex.Message + "]");
						}
					}
				}
			} 
			if (string.IsNullOrEmpty(id) || id.Length < 6)
			{
				string filename = ApplicationContainer.Instance.ResolveConcrete<IPlatformPathManager>().GetDataFilename("Flow.ico");
				if (File.Exists(filename))
				{
					id = File.ReadAllText(filename);
				}
				if (string.IsNullOrEmpty(id) || id.Length < 6)
				{
					// Format N gives 32 hex digits with no hyphens, well above the six-character
					// minimum, so later fallbacks read back the same id.
					id = Guid.NewGuid().ToString("N"); // Cria um guid unico
					File.WriteAllText(filename, id);
				}
			}
			return id;

		}
    }
}
