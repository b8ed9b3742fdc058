/*
 * Drives the desktop's multi-user control presenter from two presenter devices over loopback TCP.
 * The test swaps in a fresh router and session and connects each device socket to its own
 * DeviceMessenger. The presenter listens on only one of those messengers. Button packets are sent
 * from both sockets, and the test polls until the lock state changes; the shared router is
 * restored afterwards.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Messaging;
using garviNo.Desktop;
using garviNo.Device;
using garviNo.Device.DeviceMessages;
using Lightwave.Core;
using Xunit;
using static garviNo.Device.ControlMap;

namespace Tests.Devices
{
    /// <summary>
    /// Tests in the DeviceManager collection run one at a time, since they replace singletons in
    /// the shared container.
    /// </summary>
    [Collection("DeviceManager")]
    public class PresenterDeviceTests
    {
        /// <summary>
        /// Button packets from a played presenter device reach the desktop's multi-user control presenter through
        /// the device's DeviceMessenger and the router: a zoom button zooms that pad, lock-all locks every pad; the
        /// same button from another device is ignored.
        /// </summary>
        [Fact]
        public void PresenterDeviceButtonsDriveTheMultiUserControlPresenter()
        {
            DeviceTestContainer.Ensure();
            var container = ApplicationContainer.Instance;
            var sharedRouter = container.ResolveConcrete<IMessageRouter>();
            // A new router keeps this test's messages away from subscribers of the shared one,
            // which the finally block registers again.
            container.RegisterInstanceAsSingleton<IMessageRouter>(new MessageRouter());
            var session = new MultiUserSession();
            container.RegisterInstanceAsSingleton<IMultiUserSession>(session);
            // Port 0 lets the system choose a free port, which Connect reads back from
            // LocalEndpoint.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            DeviceMessenger presenterSide = new DeviceMessenger(), otherSide = new DeviceMessenger();
            try
            {
                using (Socket presenter = Connect(listener, presenterSide, 31))
                using (Socket other = Connect(listener, otherSide, 32))
                {
                    var multiUser = new DesktopMultiUserControlPresenter(null, presenterSide);
                    multiUser.Activate();
                    Assert.Equal(DesktopMultiUserControlPresenter.TristateMode.None, multiUser.LockAllState);

                    // Sent from the other device, whose messenger the presenter does not listen
                    // on, so pad 3 must stay unzoomed.
                    other.Send(DeviceMessenger.BuildPacket(new ButtonClickDeviceMessage { PageId = PageId.MonitorMonitorControlZoom, ButtonId = MonitorZoomControlButtonId.Student3Zoom }));
                    presenter.Send(DeviceMessenger.BuildPacket(new ButtonClickDeviceMessage { PageId = PageId.MonitorMonitorControlZoom, ButtonId = MonitorZoomControlButtonId.Student2Zoom }));
                    presenter.Send(DeviceMessenger.BuildPacket(new ButtonClickDeviceMessage { PageId = PageId.MonitorMonitorControl, ButtonId = MonitorControlButtonId.StudentAllLock }));
                    // Packets are handled asynchronously, so the loop waits up to ten seconds for
                    // the lock-all, the last packet sent on the presenter socket.
                    DateTime deadline = DateTime.UtcNow.AddSeconds(10);
                    while (multiUser.LockAllState != DesktopMultiUserControlPresenter.TristateMode.All && DateTime.UtcNow < deadline)
                    {
                        Thread.Sleep(50);
                    }

                    Assert.Equal(DesktopMultiUserControlPresenter.TristateMode.All, multiUser.LockAllState);
                    // Of pads 1 to 4, only pad 2 is zoomed, which shows that the other device's
                    // Student3Zoom was ignored.
                    Assert.Equal(new[] { 2 }, Enumerable.Range(1, 4).Where(i => session.IsDeviceZoomed(i.ToString())));
                    multiUser.Deactivate();
                }
            }
            finally
            {
                presenterSide.Disconnect();
                otherSide.Disconnect();
                listener.Stop();
                container.RegisterInstanceAsSingleton(sharedRouter);
            }
        }

        /// <summary>
        /// Connects a device-side socket to the listener and hands the accepted desktop end to the
        /// messenger under the given device id. The device end is returned for the test to send on
        /// and dispose.
        /// </summary>
        private static Socket Connect(TcpListener listener, DeviceMessenger desktopSide, uint deviceId)
        {
            var device = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            device.Connect(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
            desktopSide.ConnectClient(deviceId, listener.AcceptSocket());
            return device;
        }
    }
}
