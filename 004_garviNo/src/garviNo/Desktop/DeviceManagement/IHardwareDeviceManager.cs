/*
 * Declares Start, Shutdown, ResumeFromSleep and HandleDeviceArrival calls, plus a settable main
 * window handle and settable shutdown and soft-device flags.
 */
namespace garviNo.Desktop.DeviceManagement
{
    using System;
    using SteamPunkMessaging;

    public interface IHardwareDeviceManager
    {
        void Start();
        void Shutdown();
        IntPtr MainWindowHandle { get; set; }
        void ResumeFromSleep();
        void HandleDeviceArrival();
        bool IsShuttingDown { get; set; }
        bool IsUsingSoftStudentResponseDevices { get; set; }
    }
}
