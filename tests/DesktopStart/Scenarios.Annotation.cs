using System.Drawing;
using garviNo.Cornerstone.Configuration;
using garviNo.Desktop;
using Lightwave.Core;

namespace DesktopStart
{
    internal static partial class Scenarios
    {
        /// <summary>
        /// Annotate — on the started program's overlay, the local pen draws a stroke from (40,60) to (140,60) as the
        /// overlay passes the pointer on; prints the annotation bitmap's pixel at (90,60) after drawing and after undo.
        /// </summary>
        public static void Annotate(string argument)
        {
            IAnnotationManager annotations = ApplicationContainer.Instance.ResolveConcrete<IAnnotationManager>();
            annotations.HandleAnnotationToolSelected(0, AnnotationTool.Pen);
            annotations.HandleMouseDown(0, 40, 60);
            for (int x = 40; x <= 140; x += 10)
            {
                annotations.HandleMouseMove(0, x, 60, true, false);
                Program.RunLoop(0.05);
            }
            annotations.HandleMouseUp(0, 140, 60);
            annotations.HandleMouseMove(0, 140, 60, false, false);
            Program.RunLoop(0.5);
            Program.Print("annotation.drawn", Pixel(annotations));
            annotations.Undo();
            Program.RunLoop(0.2);
            Program.Print("annotation.undone", Pixel(annotations));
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
