/*
 * Asks a native function, looked up inside the running process, whether the device manager is
 * installed on macOS.
 */
using System.Runtime.InteropServices;

namespace garviNo.Desktop.DeviceManagement
{
    public class MacDeviceManagerInterop : IDeviceManagerInterop
    {
        [DllImport("__Internal", EntryPoint = "IsDMInstalled")]
        private static extern bool IsDMInstalled();

        public bool IsDMPresent
        {
            // Calls native code on every read, so nothing is cached.
            get { return IsDMInstalled(); }
        }

        public void DisableDM()
        {
            return;
        }

        public void EnableDM()
        {
            return;
        }
    }
}
