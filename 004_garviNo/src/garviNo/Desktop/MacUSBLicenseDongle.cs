/*
 * Connects a native dongle watcher to the license manager on macOS. Initialize hands two static
 * callbacks to the native library and only then starts the watcher, so both handlers are in place
 * before any event fires. On insertion, the native side passes one string that may hold several
 * serial numbers separated by '|'. Each is offered to the license manager in turn until one is
 * accepted. On removal, the manager is told the fixed volume is gone. Both handlers log and
 * swallow every exception, so none travels back into the native caller.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Utility;

namespace garviNo.Desktop
{
    public class MacUSBLicenseDongle
    {
        /// <summary>
        /// Both handlers report this fixed mount path as the dongle's volume; the native events
        /// never supply a path.
        /// </summary>
        const string LICENSE_DONGLE_VOLUME = "/Volumes/INSIGHT360/";

        [DllImport("CornerstoneNativeSupport")]
        private static extern void RegisterLicenseDongleFoundHandler(LicenseDongleFoundHandler handler);

        [DllImport("CornerstoneNativeSupport")]
        private static extern void RegisterLicenseDongleRemovedHandler(LicenseDongleRemovedHandler handler);

        [DllImport("CornerstoneNativeSupport")]
        private static extern void SetupDongleWatcher();

        /// <summary>
        /// The native side fills the serial text as an ANSI C string, which is marshalled into the
        /// StringBuilder.
        /// </summary>
        private delegate void LicenseDongleFoundHandler([MarshalAs(UnmanagedType.LPStr)] StringBuilder sbSerialNumber);
        private delegate void LicenseDongleRemovedHandler();

        /// <summary>
        /// Resolved once, when the type is first used, so the logging service must already be
        /// registered in the container by then.
        /// </summary>
        private static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(MacUSBLicenseDongle));

        public static void Initialize()
        {
            log.Info("Initializing Mac USB License Dongle system...");

            RegisterLicenseDongleFoundHandler(HandleLicenseDongleFound);
            RegisterLicenseDongleRemovedHandler(HandleLicenseDongleRemoved);
            // Must come after both registrations so that no found or removed event can arrive
            // before its handler exists.
            SetupDongleWatcher();
        }

        private static void HandleLicenseDongleFound(StringBuilder sbSerialNumber)
        {
            try
            {
                log.Info("License Dongle found!");
                string deviceVolume = LICENSE_DONGLE_VOLUME;
                string serialNumber = sbSerialNumber.ToString();
                // For example, "A1|B2" gives ["A1", "B2"]. A string with no '|' gives a single
                // entry, and an empty string gives one empty entry.
                string[] serialNumbers = serialNumber.Split('|');

                ILicenseManager licence = ApplicationContainer.Instance.ResolveConcrete<ILicenseManager>();
                foreach (string sn in serialNumbers)
                {
                    // Stops at the first serial the manager accepts. If none is accepted, the loop
                    // ends and nothing more is done.
                    if (licence.LicenseDongleConnected(deviceVolume, sn))
                        break;
                }
            }
            catch (Exception ex)
            {
                log.Warn("Error handling license dongle found", ex);
            }
        }

        private static void HandleLicenseDongleRemoved()
        {
            try
            {
                log.Info("License Dongle removed!");                
                string deviceVolume = LICENSE_DONGLE_VOLUME;
                ApplicationContainer.Instance.ResolveConcrete<ILicenseManager>().LicenseDongleDisconnected(deviceVolume);
            }
            catch (Exception ex)
            {
                log.Warn("Error handling license dongle removed", ex);
            }
        }
    }
}
