using System;
using System.Net;
using System.Net.Sockets;
using garviNo.Cornerstone.Configuration;
using garviNo.Desktop;
using garviNo.Device;
using garviNo.Device.DeviceMessages;
using Lightwave.Core.Presenters;
using static garviNo.Device.ControlMap;

namespace DesktopStart
{
    internal static partial class Scenarios
    {
        /// <summary>
        /// PresenterDevice — a played presenter device connects to a desktop-side DeviceMessenger; the registered
        /// presenter manager gives the multi-user control presenter for it; the device shows a monitor page, presses
        /// lock-all and shows the question zone; prints the zone page the manager tracks and the presenter's lock state.
        /// </summary>
        public static void PresenterDevice(string argument)
        {
            IPresenterManager presenters = ApplicationContainer.Instance.ResolveConcrete<IPresenterManager>();
            DeviceMessenger desktopSide;
            Socket device = PlayPresenterDevice(31, out desktopSide);
            var multiUser = (DesktopMultiUserControlPresenter)presenters.CreateMultiUserControlPresenter(null, desktopSide);
            multiUser.Activate();

            device.Send(DeviceMessenger.BuildPacket(new PageActiveDeviceMessage { PageId = PageId.Lesson }));
            device.Send(DeviceMessenger.BuildPacket(new PageActiveDeviceMessage { PageId = PageId.MonitorMonitorControl }));
            device.Send(DeviceMessenger.BuildPacket(new ButtonClickDeviceMessage { PageId = PageId.MonitorMonitorControl, ButtonId = MonitorControlButtonId.StudentAllLock }));
            DateTime deadline = DateTime.UtcNow.AddSeconds(20);
            while (multiUser.LockAllState != DesktopMultiUserControlPresenter.TristateMode.All && DateTime.UtcNow < deadline)
            {
                Program.RunLoop(0.1);
            }
            Program.Print("presenter.page", presenters.LastZonePage);
            Program.Print("presenter.locks", multiUser.LockAllState);

            device.Send(DeviceMessenger.BuildPacket(new PageActiveDeviceMessage { PageId = PageId.QuestionZone }));
            while (presenters.LastZonePage != (int)PageId.QuestionZone && DateTime.UtcNow < deadline)
            {
                Program.RunLoop(0.1);
            }
            Program.Print("presenter.page", presenters.LastZonePage);
            multiUser.Deactivate();
            device.Close();
            desktopSide.Disconnect();
        }

        /// <summary>A played presenter device: its socket, connected to a desktop-side device messenger with the given id.</summary>
        private static Socket PlayPresenterDevice(uint deviceId, out DeviceMessenger desktopSide)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Socket device = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            device.Connect(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
            desktopSide = new DeviceMessenger();
            desktopSide.ConnectClient(deviceId, listener.AcceptSocket());
            listener.Stop();
            return device;
        }
    }
}
