using System;
using System.Threading;
using garviNo.Flow;
using Mono.Upnp;
using Xunit;

namespace Tests.Flow
{
    /// <summary>The vPad session announced over UPnP, as a vPad on the network finds it (Mono.Upnp's client).</summary>
    public class ClassroomAnnouncementTests
    {
        [Fact]
        public void SessionIsAnnouncedAsAVPadEndpoint()
        {
            ClassroomFlow flow = ClassroomFlow.Started;
            using (flow.Enter())
            using (Client client = new Client())
            {
                DeviceType endpoint = new DeviceType("schemas-upnp-org", "flow-vpad-endpoint", new Version(1, 0));
                // Other Flow programs on the network announce too; this session is told by its name.
                string name = "Room " + Guid.NewGuid().ToString("N").Substring(0, 6);
                ManualResetEventSlim found = new ManualResetEventSlim();
                string model = null;
                client.DeviceAdded += (sender, e) =>
                {
                    Device device = e.Device.GetDevice();
                    if (device.FriendlyName != name) return;
                    model = device.ModelNumber;
                    found.Set();
                };
                client.Browse(endpoint);

                FlowBaseConfig.Vpad_EnableBroadcast = true;
                FlowBaseConfig.Vpad_SessionName = name;
                try
                {
                    flow.Controller.UpdateUPnPStatus();
                    Assert.True(found.Wait(20000));
                    // The local session where this process holds the local A2A server, else the relay's.
                    var vpads = flow.Controller.vPadManager;
                    Assert.Equal(vpads.isLocalSessionConnected() ? vpads.getLocalSessionId() : vpads.getFriendlyRemoteSessionId(), model);
                }
                finally
                {
                    FlowBaseConfig.Vpad_EnableBroadcast = false;
                    flow.Controller.UpdateUPnPStatus();
                }
            }
        }
    }
}
