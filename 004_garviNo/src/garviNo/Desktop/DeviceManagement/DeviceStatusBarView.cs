namespace garviNo.Desktop.DeviceManagement
{
    using garviNo.Device;
    using Lightwave.Core.Views;

    /// <summary>
    /// The teacher device's status bar: each state the status bar presenter shows is sent to the device as its device message.
    /// </summary>
    public class DeviceStatusBarView : IStatusBarView
    {
        private readonly IDeviceTransceiver device;

        public DeviceStatusBarView(IDeviceTransceiver device)
        {
            this.device = device;
        }

        public void SendStatusBarUpdate(StatusBarViewState state)
        {
            device.SendMessage(StatusBarViewState.CreateDeviceMessage(state));
        }
    }
}
