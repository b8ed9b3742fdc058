/*
 * Binds each platform service interface to its Linux implementation as a singleton in the
 * application container, then exposes the resolved platform host as the video feed source too, so
 * both interfaces share one host object.
 */
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Utility;
using garviNo.Desktop;
using garviNo.Desktop.DeviceManagement;
using SteamPunk.HostSystemUtility;

namespace garviNo.LinuxSupport
{
    public class LinuxPlatformConfiguration : IPlatformConfiguration
    {
        public void RegisterTypes()
        {
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IPlatformHost), typeof(LinuxPlatformHost));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IHostSystemUtility), typeof(LinuxHostSystemUtilityInterop));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IErrorHandler), typeof(LinuxErrorHandler));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IPlatformPathManager), typeof(LinuxPathManager));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IInputAutomationManager), typeof(LinuxInputAutomationManager));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IHIDInputHandler), typeof(LinuxInputHandler));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(ISystemRequirements), typeof(LinuxSystemRequirements));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IFingerprint), typeof(LinuxFingerprint));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IDeviceManagerInterop), typeof(MacDeviceManagerInterop));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(RIAWindowManagerBase), typeof(LinuxRIAWindowManager));
            // Must come after the IPlatformHost registration, since it resolves the host during
            // registration; the cast throws InvalidCastException if the host does not implement
            // IVideoFeedSource.
            ApplicationContainer.Instance.RegisterInstanceAsSingleton<IVideoFeedSource>((IVideoFeedSource)ApplicationContainer.Instance.ResolveConcrete<IPlatformHost>());


        }

    }
    
    
    
}
