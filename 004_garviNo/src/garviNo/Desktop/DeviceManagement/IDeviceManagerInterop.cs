namespace garviNo.Desktop.DeviceManagement
{
    /// <summary>
    /// Interface to manage COM interop with the native device manager library
    /// </summary>
    public interface IDeviceManagerInterop
    {
        /// <summary>
        /// Checks if Windows Device Manager is present in the system
        /// </summary>
        bool IsDMPresent { get; }

        /// <summary>
        /// Disables windows device manager from notifying us of arrivals and removals of new devices
        /// All the notifications are bundled and delayed until EnableDM is called
        /// </summary>
        void DisableDM();

        /// <summary>
        /// Re-enables Windows Device Manager and gets all the notification about arrivals and removals of devices that occurred during the suspension
        /// </summary>
        void EnableDM();
    }
}
