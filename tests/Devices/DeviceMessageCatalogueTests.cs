/*
 * Tests DeviceMessenger's packet format over loopback sockets. The first test plays a device: it
 * writes two packets from BuildPacket to a socket the messenger accepted. It then checks that the
 * static ReceivedMessageHandler receives them as typed messages carrying the device id given to
 * ConnectClient. The second test plays the desktop host: it reads the teacher handshake, answers
 * with a Connected message, and reads back a button-click packet while skipping heartbeats. Both
 * tests listen on port 0 and undo what they changed in finally blocks.
 */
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
    [Collection("DeviceManager")]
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
            // Port 0 lets the system choose a free port, which is read back from LocalEndpoint.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var received = new System.Collections.Concurrent.BlockingCollection<IMessage>();
            // ReceivedMessageHandler is static, so the current handler is kept here and restored
            // in finally.
            var previous = DeviceMessenger.ReceivedMessageHandler;
            // TryTake with a timeout below waits for each message as it arrives.
            DeviceMessenger.ReceivedMessageHandler = m => received.Add(m);
            var messenger = new DeviceMessenger();
            try
            {
                using (var device = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
                {
                    device.Connect(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
                    // The accepted socket is the desktop end of the connection; 7 becomes the
                    // DeviceId of messages read from it, as the click assertion checks.
                    messenger.ConnectClient(7, listener.AcceptSocket());

                    device.Send(DeviceMessenger.BuildPacket(new ButtonClickDeviceMessage
                    {
                        PageId = ControlMap.PageId.Question,
                        ButtonId = (ushort)ControlMap.QuestionButtonId.StartStop,
                        ExtraData2 = 9
                    }));
                    device.Send(DeviceMessenger.BuildPacket(new SoftVoteMessage { QuestionNumber = 3, Answer = "C" }));

                    IMessage first, second;
                    // Each message has five seconds to arrive, and they are expected in the order
                    // they were sent.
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

        /// <summary>
        /// The teacher's presenter device connects to a played desktop host: the LWVT handshake with version
        /// and password goes out, the host's Connected message comes back, and button clicks follow as packets.
        /// </summary>
        [Fact]
        public void TeacherDeviceHandshakesWithTheHostAndSendsButtons()
        {
            DeviceTestContainer.Ensure();
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // HostEndpoint points the messenger at the listener, which plays the desktop host.
            var messenger = new DeviceMessenger { HostEndpoint = new IPEndPoint(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port) };
            try
            {
                // ConnectTeacherToHost completes only after the host's reply, so it runs on a task
                // while this thread answers on the accepted socket.
                var connecting = System.Threading.Tasks.Task.Run(() => messenger.ConnectTeacherToHost("s3cret", 2, 7));
                using (var host = listener.AcceptSocket())
                {
                    // The assertions below show the handshake layout: "LWVT" in bytes 0 to 3, then
                    // 2 and 7 in bytes 4 and 5, the UTF-8 password "s3cret" in bytes 6 to 11, and
                    // a zero byte after it.
                    var hello = new byte[256];
                    DeviceMessenger.ReadFromSocket(host, hello, hello.Length);
                    Assert.Equal("LWVT", System.Text.Encoding.ASCII.GetString(hello, 0, 4));
                    Assert.Equal(2, hello[4]);
                    Assert.Equal(7, hello[5]);
                    Assert.Equal("s3cret", System.Text.Encoding.UTF8.GetString(hello, 6, 6));
                    Assert.Equal(0, hello[12]);

                    // This Connected reply, with SRSReceiverFound set, lets the connect task
                    // finish and sets IsConnected and SRSReceiverDetected.
                    host.Send(DeviceMessenger.BuildPacket(new ConnectedDeviceMessage { IsConnected = true, SRSReceiverFound = true }));
                    Assert.True(connecting.Wait(15000));
                    Assert.True(messenger.IsConnected);
                    Assert.True(messenger.SRSReceiverDetected);

                    Assert.True(messenger.SendMessage(new ButtonClickDeviceMessage { PageId = ControlMap.PageId.Lesson, ButtonId = (ushort)ControlMap.LessonButtonId.PenTool }));
                    // Room for a five-byte packet header followed by the six-byte body of a button
                    // click.
                    var packet = new byte[5 + 6];
                    // Reads five bytes at a time until the first byte is not 0xFF; the last five
                    // bytes read are the click's header.
                    do
                    {
                        DeviceMessenger.ReadFromSocket(host, packet, 5);   // heartbeats (FF x5) may come first
                    }
                    while (packet[0] == 0xff);
                    // The next six bytes, the click body, overwrite the start of the buffer and
                    // are decoded by ReadPacket.
                    DeviceMessenger.ReadFromSocket(host, packet, 6);
                    var click = new ButtonClickDeviceMessage();
                    click.ReadPacket(new System.IO.BinaryReader(new System.IO.MemoryStream(packet, 0, 6)));
                    Assert.Equal(ControlMap.PageId.Lesson, click.PageId);
                    Assert.Equal((ushort)ControlMap.LessonButtonId.PenTool, click.ButtonId);
                }
            }
            finally
            {
                // Runs even when an assertion fails, so the connection and the port are always
                // released.
                messenger.Disconnect();
                listener.Stop();
            }
        }
    }
}
