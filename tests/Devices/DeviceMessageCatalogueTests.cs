using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using garviNo.Cornerstone.Messaging;
using garviNo.Device;
using garviNo.Device.DeviceMessages;
using Xunit;

namespace Tests.Devices
{
    public class DeviceMessageCatalogueTests
    {
        /// <summary>
        /// A played device writes packets to the desktop's DeviceMessenger over 127.0.0.1; the messenger
        /// finds each message by id in its catalogue and reads it back.
        /// </summary>
        [Fact]
        public void PacketsFromADeviceAreReadBackThroughTheCatalogue()
        {
            DeviceTestContainer.Ensure();
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var received = new System.Collections.Concurrent.BlockingCollection<IMessage>();
            var previous = DeviceMessenger.ReceivedMessageHandler;
            DeviceMessenger.ReceivedMessageHandler = m => received.Add(m);
            var messenger = new DeviceMessenger();
            try
            {
                using (var device = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
                {
                    device.Connect(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
                    messenger.ConnectClient(7, listener.AcceptSocket());

                    device.Send(DeviceMessenger.BuildPacket(new ButtonClickDeviceMessage
                    {
                        PageId = ControlMap.PageId.Question,
                        ButtonId = (ushort)ControlMap.QuestionButtonId.StartStop,
                        ExtraData2 = 9
                    }));
                    device.Send(DeviceMessenger.BuildPacket(new SoftVoteMessage { QuestionNumber = 3, Answer = "C" }));

                    IMessage first, second;
                    Assert.True(received.TryTake(out first, 5000));
                    Assert.True(received.TryTake(out second, 5000));

                    var click = Assert.IsType<ButtonClickDeviceMessage>(first);
                    Assert.Equal(ControlMap.PageId.Question, click.PageId);
                    Assert.Equal((ushort)ControlMap.QuestionButtonId.StartStopQuestion, click.ButtonId);
                    Assert.Equal(9, click.ExtraData2);
                    Assert.Equal(7u, click.DeviceId);

                    var vote = Assert.IsType<SoftVoteMessage>(second);
                    Assert.Equal(3, vote.QuestionNumber);
                    Assert.Equal("C", vote.Answer);
                }
            }
            finally
            {
                messenger.Disconnect();
                DeviceMessenger.ReceivedMessageHandler = previous;
                listener.Stop();
            }
        }
    }
}
