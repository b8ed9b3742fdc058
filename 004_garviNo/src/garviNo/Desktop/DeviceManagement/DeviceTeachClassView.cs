namespace garviNo.Desktop.DeviceManagement
{
    using garviNo.Device;
    using garviNo.Device.DeviceMessages;
    using Lightwave.Core.Views;

    /// <summary>
    /// The teach-settings page of the connected teacher device: the class to be taught (or that none
    /// was found) is sent to the device.
    /// </summary>
    public class DeviceTeachClassView : ITeachClassView
    {
        private readonly IDeviceTransceiver device;

        public DeviceTeachClassView(IDeviceTransceiver device)
        {
            this.device = device;
        }

        public void HandleCantStartClass()
        {
        }

        public void NavigateToMainScreen()
        {
        }

        public void SetNoLogicalClassFound()
        {
            device.SendMessage(new LogicalClassInfoDeviceMessage { LogicalClassFound = false });
        }

        public void SetLogicalClassInfo(string className, string classTime, string classPeriod)
        {
            device.SendMessage(new LogicalClassInfoDeviceMessage { LogicalClassFound = true, ClassName = className, ClassTime = classTime, ClassPeriod = classPeriod });
        }

        public void Waiting(bool wait)
        {
        }
    }
}
