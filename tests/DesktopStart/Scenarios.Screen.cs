using System;
using System.Drawing;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Utility;
using garviNo.Desktop;
using garviNo.Device;
using garviNo.Device.DeviceMessages;
using garviNo.Video;

namespace DesktopStart
{
    internal static partial class Scenarios
    {
        /// <summary>
        /// Screen — a red window covers the top left quarter of the screen (the Xvfb display); in a class the
        /// screenshot manager takes a screenshot; then a played presenter device connects to the program over
        /// 127.0.0.1 and asks for the video feed; the frame it receives is decoded as the device decodes it. Prints each picture's size and whether it is red
        /// inside the window's place and outside it. Then a second device views the stream too, the presenter device closes its feed, the
        /// window turns blue, and whether the second device still receives frames is printed.
        /// </summary>
        public static void Screen(string argument)
        {
            Gtk.Window red = new Gtk.Window("Red");
            red.ModifyBg(Gtk.StateType.Normal, new Gdk.Color(255, 0, 0));
            red.Move(0, 0);
            red.SetDefaultSize(Gdk.Screen.Default.Width / 2, Gdk.Screen.Default.Height / 2);
            red.KeepAbove = true;
            red.ShowAll();
            Program.RunLoop(1);

            Teach(null);
            IScreenshotManager screenshots = ApplicationContainer.Instance.ResolveConcrete<IScreenshotManager>();
            bool stored = false;
            screenshots.ScreenshotManagerStatusChanged += (sender, e) => stored = true;
            Program.Print("screen.captured", screenshots.CaptureScreenshot(LessonScreenshotType.Manual));
            DateTime deadline = DateTime.UtcNow.AddSeconds(20);
            while (!stored && DateTime.UtcNow < deadline)
            {
                Program.RunLoop(0.1);
            }
            string file = ApplicationContainer.Instance.ResolveConcrete<IPlatformPathManager>().GetUniqueDataFilename("ImageRefs", screenshots.CurrentBackgroundImageId, ".png");
            using (Bitmap shot = new Bitmap(file))
            {
                Program.Print("screen.shot", Describe(shot));
            }

            Bitmap frame = null;
            DeviceMessenger device = PlayPresenterDevice();
            IMessageRouter router = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
            router.AddHandler<VideoFrameDeviceMessage>(m =>
            {
                if (m.DeviceId == device.DeviceId && frame == null)
                {
                    byte[] raw = new byte[m.UncompressedBufferLength];
                    new LZF().Decompress(m.Buffer, m.BufferLength, raw, raw.Length);
                    Bitmap decoded = new Bitmap(m.FrameWidth, m.FrameHeight);
                    new QuadtreeRawDecoder().Decode(raw, raw.Length, decoded);
                    frame = decoded;
                }
            });

            device.SendMessage(new ControlVideoFeedDeviceMessage { OpenFeed = true });
            deadline = DateTime.UtcNow.AddSeconds(20);
            while (frame == null && DateTime.UtcNow < deadline)
            {
                Program.RunLoop(0.1);
            }
            Program.Print("screen.frame", frame == null ? "none" : Describe(frame));

            // A second device, registered with the stream over a 127.0.0.1 connection of its own, views
            // the stream and acks each frame; the presenter device closing its feed leaves it its frames.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Socket near = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            near.Connect((IPEndPoint)listener.LocalEndpoint);
            DeviceMessenger hosted = new DeviceMessenger();
            hosted.ConnectClient(900, listener.AcceptSocket());
            listener.Stop();
            DeviceMessenger viewer = new DeviceMessenger();
            viewer.ConnectClient(901, near);
            int viewerFrames = 0;
            router.AddHandler<VideoFrameDeviceMessage>(m =>
            {
                if (m.DeviceId == viewer.DeviceId)
                {
                    Interlocked.Increment(ref viewerFrames);
                    viewer.SendMessage(new VideoFrameAckDeviceMessage { FrameNumber = m.FrameNumber });
                }
            });
            IRemoteVideoStreamController stream = ApplicationContainer.Instance.ResolveConcrete<IRemoteVideoStreamController>();
            stream.RegisterDevice(hosted);
            viewer.SendMessage(new ControlVideoFeedDeviceMessage { OpenFeed = true });
            deadline = DateTime.UtcNow.AddSeconds(20);
            while (viewerFrames == 0 && DateTime.UtcNow < deadline)
            {
                Program.RunLoop(0.1);
            }
            device.SendMessage(new ControlVideoFeedDeviceMessage { OpenFeed = false });
            Program.RunLoop(2);
            Interlocked.Exchange(ref viewerFrames, 0);
            // Only changed blocks are sent: the window turning blue gives the viewer a frame.
            red.ModifyBg(Gtk.StateType.Normal, new Gdk.Color(0, 0, 255));
            deadline = DateTime.UtcNow.AddSeconds(10);
            while (viewerFrames == 0 && DateTime.UtcNow < deadline)
            {
                Program.RunLoop(0.1);
            }
            Program.Print("screen.viewer", viewerFrames > 0 ? "frames after the presenter closed" : "none after the presenter closed");
            viewer.SendMessage(new ControlVideoFeedDeviceMessage { OpenFeed = false });
            Program.RunLoop(0.5);
            stream.RemoveDevice(hosted);
            viewer.Disconnect();
            hosted.Disconnect();
            device.Disconnect();
            red.Destroy();
        }

        /// <summary>"WxH red=inside,outside": whether the picture is red at the middle of its top left quarter and of its bottom right one.</summary>
        private static string Describe(Bitmap picture)
        {
            Func<int, int, bool> isRed = (x, y) =>
            {
                Color c = picture.GetPixel(x, y);
                return c.R > 200 && c.G < 60 && c.B < 60;
            };
            return picture.Width + "x" + picture.Height + " red=" + isRed(picture.Width / 4, picture.Height / 4) + "," + isRed(picture.Width * 3 / 4, picture.Height * 3 / 4);
        }
    }
}
