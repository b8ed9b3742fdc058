using System;
using System.Drawing;
using garviNo.Cornerstone.Configuration;
using garviNo.Desktop;
using garviNo.Device;
using garviNo.Device.DeviceMessages;
using static garviNo.Device.ControlMap;

namespace DesktopStart
{
    internal static partial class Scenarios
    {
        /// <summary>
        /// Annotate — a played presenter device connected to the program starts the class (so it is the presenter), picks
        /// the pen on its lesson page and draws a stroke from (40,60) to (140,60) of the program's overlay; prints the
        /// annotation bitmap's pixel at (90,60) after drawing and after the device's undo.
        /// </summary>
        public static void Annotate(string argument)
        {
            IAnnotationManager annotations = ApplicationContainer.Instance.ResolveConcrete<IAnnotationManager>();
            DeviceMessenger device = PlayPresenterDevice();
            StartClassFromDevice(device);
            device.SendMessage(new ButtonClickDeviceMessage { PageId = PageId.Lesson, ButtonId = (ushort)LessonButtonId.PenTool });
            // The device moves its pointer over the screen in fractions of its width and height.
            Action<int, bool> pen = (x, down) => device.SendMessage(new MouseControlMessage { X = (x + 0.5f) / annotations.Size.Width, Y = 60.5f / annotations.Size.Height, IsLeftButtonDown = down });
            WaitUntil(() => annotations.IsPresenterAnnotating, "the device's pen is taken");
            for (int x = 40; x <= 140; x += 10)
            {
                pen(x, true);
                Program.RunLoop(0.05);
            }
            pen(140, false);
            Program.RunLoop(0.5);
            Program.Print("annotation.drawn", Pixel(annotations));
            device.SendMessage(new ButtonClickDeviceMessage { PageId = PageId.Lesson, ButtonId = (ushort)LessonButtonId.Undo });
            Program.RunLoop(0.5);
            Program.Print("annotation.undone", Pixel(annotations));
            device.Disconnect();
        }

        /// <summary>"A,R,G,B" of the annotation bitmap at (90,60).</summary>
        private static string Pixel(IAnnotationManager annotations)
        {
            using (Bitmap image = annotations.CreateFinalImage())
            {
                Color c = image.GetPixel(90, 60);
                return c.A + "," + c.R + "," + c.G + "," + c.B;
            }
        }
    }
}
