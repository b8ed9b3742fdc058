/*
 * Declares an annotation window contract: mouse capture and release, showing a bitmap with a dirty
 * rectangle, sizing, visibility, view state, screen capture, and running work through Invoke or
 * InvokeAsync. GetConnectedDevices fills a caller-supplied list of uint ids and returns a bool.
 */
namespace garviNo.Desktop
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using Lightwave.Core;
    using Annotation;

    public interface IAnnotationWindow
    {
        void CaptureMouseForAnnotation();
        void ReleaseMouse();
        void Display(Bitmap bitmapToDisplay, Rectangle dirtyRect);
        void ForceSynchronousRefreshDisplay();
        void Invoke(Action work);
        void InvokeAsync(Action work);
        void SetSize(int width, int height);
        bool IsVisible { get; set; }
        bool IsActive { get; set; }
        Bitmap CaptureScreen();
        void ResetPointerDevicesToCursor();
        void ResetCursorToPointerDevice(uint deviceId);
        Bitmap ViewBackgroundImage { get; set; }
        AnnotationViews View { get; set; }
        void HandleViewSelected(AnnotationViews view);
        bool GetConnectedDevices(IList<uint> connectedIds);
        void SetZOrder();
    }
}
