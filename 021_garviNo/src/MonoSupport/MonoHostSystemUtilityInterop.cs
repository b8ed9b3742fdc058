/*
 * Reports host system details from one XML description that a native library returns. The XML is
 * fetched once and cached in the inherited hostSystemInfoXml field. Each hardware property passes
 * a fixed key to the inherited GetProperty. HostSystemInfoXML returns the cached XML itself.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

using SteamPunk.HostSystemUtility;

namespace MonoSupport
{
	//////////////////////////////////////////////////////////////////////
	// MonoHostSystemUtilityInterop

	public class MonoHostSystemUtilityInterop : HostSystemUtilityBase, IHostSystemUtility
	{
		public MonoHostSystemUtilityInterop ()
		{
		}

		// Native calls to back-end layer
		[DllImport("CornerstoneNativeSupport", EntryPoint="GetHostSystemInfoAsXML")]
		protected static extern int GetHostSystemInfoAsXML([MarshalAs (UnmanagedType.LPStr)] StringBuilder result, int maxLength);

		#region QueryableHardwareProperties
		public string OperatingSystem
		{
			get { return GetProperty ("OperatingSystem"); }
		}

		public string CPU
		{
			get { return GetProperty ("CPU"); }
		}

		public string SystemMemory
		{
			get { return GetProperty ("SystemMemory"); }
		}

		public string InstallDirectory
		{
			get { return GetProperty ("InstallDirectory"); }
		}

		public string InstallDrive
		{
			get { return GetProperty ("InstallDrive"); }
		}

		public string NetworkAdapter
		{
			// This property reads the key with the suffix 1, so its key differs from its own name.
			get { return GetProperty ("NetworkAdapter1"); }
		}

		public string VideoDisplay1
		{
			get { return GetProperty ("VideoDisplay1"); }
		}

		public string VideoDisplay2
		{
			get { return GetProperty ("VideoDisplay2"); }
		}

		public string VideoMemory
		{
			get { return GetProperty ("VideoMemory"); }
		}

		public string SystemExperienceRating
		{
			get { return GetProperty ("SystemExperienceRating"); }
		}

		public string CompositingManager
		{
			get { return GetProperty ("CompositingManager"); }
		}

		public string LibraryVersions
		{
			get { return GetProperty ("LibraryVersions"); }
		}

		public string HostSystemInfoXML
		{
			get { return GetHostSystemInfoAsXML (); }
		}
		#endregion

		protected override string GetHostSystemInfoAsXML ()
		{
			// The native call runs only while the cache is null or empty, so an empty result is
			// fetched again on the next access.
			if (String.IsNullOrEmpty (hostSystemInfoXml))
			{
				StringBuilder result;
				// The capacity of 4096 is passed as the limit, so the native side may write no
				// more than that.
				result = new StringBuilder (4096);
				GetHostSystemInfoAsXML (result, result.Capacity);
				hostSystemInfoXml = result.ToString ();
			}
			return hostSystemInfoXml;
		}
	}
}
