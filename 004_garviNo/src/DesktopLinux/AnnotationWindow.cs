/*
 * Shows the annotation layer as a borderless, always-on-top window sized to the screen, and feeds
 * it pointer input. The annotation manager renders into a Bitmap and calls Display with the
 * changed rectangle. That region is converted into the RGBA pixbuf shown, and the expose handler
 * paints the background picture first with shown over it. Pointer events become down, move and up
 * calls on the manager only between CaptureMouseForAnnotation and ReleaseMouse. Invoke and
 * InvokeAsync post work onto the GTK main loop, with Invoke waiting for it; CaptureScreen goes
 * through Invoke so the root window is read on that loop.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Threading;
using garviNo.Desktop;
using Lightwave.Core;

namespace DesktopLinux
{
    /// <summary>
    /// The overlay the annotations are shown on: an undecorated window over the whole screen that
    /// paints the annotation manager's composite surface. While a tool has the mouse captured, the
    /// pointer over it goes to the annotation manager as local input (device 0). Work the manager
    /// hands over runs on the GTK thread that created the window.
    /// </summary>
    public class AnnotationWindow : Gtk.Window, IAnnotationWindow
    {
        /// <summary>
        /// The thread the constructor ran on. Invoke runs work inline when called from it, so the
        /// window must be created on the GTK thread.
        /// </summary>
        private readonly Thread guiThread;
        private readonly IAnnotationManager annotationManager;
        /// <summary>
        /// The RGBA copy of the manager's surface that exposes paint. It is created at the surface
        /// size on the first Display and made again whenever that size changes.
        /// </summary>
        private Gdk.Pixbuf shown;
        /// <summary>
        /// Pixbuf form of viewBackgroundImage, converted once when the property is set so that
        /// exposes only have to blit it; it is painted under shown.
        /// </summary>
        private Gdk.Pixbuf background;
        private Bitmap viewBackgroundImage;
        /// <summary>
        /// True between CaptureMouseForAnnotation and ReleaseMouse; HandlePointer drops every event
        /// while it is false.
        /// </summary>
        private bool isCapturing;
        private bool isActive = true;
        /// <summary>
        /// Left-button state of the previous forwarded event, so HandlePointer can tell a press or
        /// a release from a plain move.
        /// </summary>
        private bool wasLeftDown;

        public AnnotationWindow(IAnnotationManager annotationManager)
            : base(Gtk.WindowType.Toplevel)
        {
            // Captured here, so whichever thread builds the window is the one Invoke treats as the
            // GUI thread.
            guiThread = Thread.CurrentThread;
            this.annotationManager = annotationManager;
            Title = "Annotation";
            Decorated = false;
            KeepAbove = true;
            // AppPaintable lets HandleExpose paint the window itself instead of GTK first filling
            // it with the theme background.
            AppPaintable = true;
            Move(0, 0);
            // Without these masks the window is not sent motion and button events, and the three
            // handlers below would never run.
            Events |= Gdk.EventMask.PointerMotionMask | Gdk.EventMask.ButtonPressMask | Gdk.EventMask.ButtonReleaseMask;
            ExposeEvent += HandleExpose;
            MotionNotifyEvent += (o, args) => HandlePointer(args.Event.X, args.Event.Y, args.Event.State);
            // A button event's state is from before the press or release, so ButtonState folds
            // that button in first; HandlePointer then turns the change into a down or up call.
            ButtonPressEvent += (o, args) => HandlePointer(args.Event.X, args.Event.Y, ButtonState(args.Event.Button, true, args.Event.State));
            ButtonReleaseEvent += (o, args) => HandlePointer(args.Event.X, args.Event.Y, ButtonState(args.Event.Button, false, args.Event.State));

            // The window registers itself with the manager before SetSize, which then reports the
            // full screen size to the manager.
            annotationManager.ActiveAnnotationWindow = this;
            SetSize(Screen.Width, Screen.Height);
        }

        public void CaptureMouseForAnnotation()
        {
            isCapturing = true;
            // The grab needs a realized, shown window. Before that only the flag is set, and
            // events still arrive while the pointer is over the window.
            if (Visible && GdkWindow != null)
            {
                // With owner_events true, events over this application's windows are reported
                // normally and all other pointer activity is reported to this window, so a stroke
                // that leaves the overlay keeps its moves and its release.
                Gdk.Pointer.Grab(GdkWindow, true, Gdk.EventMask.PointerMotionMask | Gdk.EventMask.ButtonPressMask | Gdk.EventMask.ButtonReleaseMask, null, null, Gtk.Global.CurrentEventTime);
            }
        }

        public void ReleaseMouse()
        {
            isCapturing = false;
            // The flag is cleared before the ungrab, so no pointer event after this point reaches
            // the manager; the ungrab is sent even if no grab was made.
            Gdk.Pointer.Ungrab(Gtk.Global.CurrentEventTime);
        }

        /// <summary>
        /// Copies the changed part of the surface (premultiplied BGRA in memory) into the RGBA
        /// picture the window paints.
        /// </summary>
        public void Display(Bitmap bitmapToDisplay, Rectangle dirtyRect)
        {
            // A first call or a new surface size needs a new pixbuf that holds no copied pixels
            // yet, so the dirty rectangle is widened to the whole bitmap.
            if (shown == null || shown.Width != bitmapToDisplay.Width || shown.Height != bitmapToDisplay.Height)
            {
                shown = new Gdk.Pixbuf(Gdk.Colorspace.Rgb, true, 8, bitmapToDisplay.Width, bitmapToDisplay.Height);
                dirtyRect = new Rectangle(0, 0, bitmapToDisplay.Width, bitmapToDisplay.Height);
            }
            // Clips the dirty rectangle to the bitmap so LockBits and the pixbuf writes stay in
            // range. For example, (1900,1000,100,100) on a 1920x1080 surface becomes
            // (1900,1000,20,80). A rectangle wholly outside becomes empty, and nothing is copied
            // or redrawn.
            dirtyRect.Intersect(new Rectangle(0, 0, bitmapToDisplay.Width, bitmapToDisplay.Height));
            if (dirtyRect.Width > 0 && dirtyRect.Height > 0)
            {
                CopyToPixbuf(bitmapToDisplay, dirtyRect, shown);
                // Only the changed region is queued; the repaint happens later in HandleExpose, or
                // at once through ForceSynchronousRefreshDisplay.
                QueueDrawArea(dirtyRect.X, dirtyRect.Y, dirtyRect.Width, dirtyRect.Height);
            }
        }

        public void ForceSynchronousRefreshDisplay()
        {
            if (GdkWindow != null)
            {
                // Runs the pending expose work now, so the queued areas are painted before this
                // returns rather than on a later loop turn.
                GdkWindow.ProcessUpdates(true);
            }
        }

        public void Invoke(Action work)
        {
            // Within the GTK loop's own work (another thread may be running the loop for a while) waiting would block it.
            if (Thread.CurrentThread == guiThread || GLib.MainContext.Depth > 0)
            {
                work();
                return;
            }
            // An exception from work is caught on the GTK thread and carried back here, since it
            // cannot cross to the waiting thread by itself.
            Exception failure = null;
            using (ManualResetEvent done = new ManualResetEvent(false))
            {
                // The callback is queued on the main loop. done.Set in finally releases the
                // waiting caller even when work throws, so WaitOne does not hang on a failed work
                // item.
                Gtk.Application.Invoke((o, e) =>
                {
                    try
                    {
                        work();
                    }
                    catch (Exception ex)
                    {
                        failure = ex;
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                // Blocks the calling thread until the main loop has run work. The event is
                // disposed only after this returns, by which point Set has already been called.
                done.WaitOne();
            }
            if (failure != null)
            {
                // The original exception is kept as the InnerException.
                throw new InvalidOperationException("Annotation window work failed", failure);
            }
        }

        public void InvokeAsync(Action work)
        {
            // Returns at once without waiting. An exception from work is not caught here but is
            // raised inside the GTK loop's callback.
            Gtk.Application.Invoke((o, e) => work());
        }

        public void SetSize(int width, int height)
        {
            Resize(width, height);
            // The manager is given the same size, so its surface, and with it the bitmaps later
            // passed to Display, matches the window.
            annotationManager.Size = new Size(width, height);
        }

        public bool IsVisible
        {
            get { return Visible; }
            set { Visible = value; }
        }

        /// <summary>
        /// Explicit interface member, reachable only through IAnnotationWindow; it starts true from
        /// the field initializer.
        /// </summary>
        bool IAnnotationWindow.IsActive
        {
            get { return isActive; }
            set { isActive = value; }
        }

        /// <summary>
        /// The screen as it is now, read from the root window.
        /// </summary>
        public Bitmap CaptureScreen()
        {
            Bitmap capture = null;
            // The GDK calls are made on the GTK thread through Invoke, which blocks, so capture is
            // already set when the return reads it.
            Invoke(() =>
            {
                Gdk.Window root = Screen.RootWindow;
                int width, height;
                // This is the size of the root window, that is the whole screen; the capture
                // covers it from the origin.
                root.GetSize(out width, out height);
                // The pixbuf is disposed once it has been converted; the caller owns the returned
                // Bitmap.
                using (Gdk.Pixbuf pixbuf = Gdk.Pixbuf.FromDrawable(root, root.Colormap, 0, 0, 0, 0, width, height))
                {
                    capture = FromPixbuf(pixbuf);
                }
            });
            return capture;
        }

        public void ResetPointerDevicesToCursor()
        {
            if (GdkWindow != null)
            {
                // A null cursor makes the window use its parent's cursor, which brings back the
                // system pointer that ResetCursorToPointerDevice hid.
                GdkWindow.Cursor = null;
            }
        }

        /// <summary>
        /// The annotation manager draws the device's own cursor, so the system one is hidden.
        /// </summary>
        public void ResetCursorToPointerDevice(uint deviceId)
        {
            if (GdkWindow != null)
            {
                // Fill(0) sets all four channels of the single pixel to zero, so its alpha is 0
                // and the cursor is invisible; the hotspot is that pixel.
                Gdk.Pixbuf blank = new Gdk.Pixbuf(Gdk.Colorspace.Rgb, true, 8, 1, 1);
                blank.Fill(0);
                GdkWindow.Cursor = new Gdk.Cursor(GdkWindow.Display, blank, 0, 0);
            }
        }

        public Bitmap ViewBackgroundImage
        {
            get { return viewBackgroundImage; }
            set
            {
                viewBackgroundImage = value;
                // Setting null drops the background, so exposes paint only shown. QueueDraw
                // repaints the whole window in either case.
                background = value == null ? null : ToPixbuf(value);
                QueueDraw();
            }
        }

        public AnnotationViews View { get; set; }

        /// <summary>
        /// Keeps the annotations of the view being left and shows those of the selected one.
        /// </summary>
        public void HandleViewSelected(AnnotationViews view)
        {
            // The current view is saved first, before RestoreView replaces the annotations on the
            // surface; in the other order the view being left would lose its annotations.
            annotationManager.SaveView(annotationManager.CurrentView);
            annotationManager.RestoreView(view);
            View = view;
        }

        public bool GetConnectedDevices(IList<uint> connectedIds)
        {
            // Reports no connected devices and leaves connectedIds as it was.
            return false;
        }

        public void SetZOrder()
        {
            // Sets the keep-above hint again, so the overlay returns above windows that were
            // raised since.
            KeepAbove = true;
        }

        private void HandleExpose(object o, Gtk.ExposeEventArgs args)
        {
            Gdk.Rectangle area = args.Event.Area;
            // The background is painted first so that shown, with its alpha, lies over it.
            if (background != null)
            {
                // The copied width and height are clipped to the pixbuf's edge. For a
                // 1920-pixel-wide pixbuf and an area at X 1900 that is 100 wide, 20 columns are
                // drawn.
                GdkWindow.DrawPixbuf(Style.BlackGC, background, area.X, area.Y, area.X, area.Y, Math.Min(area.Width, background.Width - area.X), Math.Min(area.Height, background.Height - area.Y), Gdk.RgbDither.None, 0, 0);
            }
            // Areas that start past shown's edge are skipped, because their clipped width or
            // height would be zero or negative.
            if (shown != null && area.X < shown.Width && area.Y < shown.Height)
            {
                GdkWindow.DrawPixbuf(Style.BlackGC, shown, area.X, area.Y, area.X, area.Y, Math.Min(area.Width, shown.Width - area.X), Math.Min(area.Height, shown.Height - area.Y), Gdk.RgbDither.None, 0, 0);
            }
        }

        /// <summary>
        /// Pointer input reaches the annotation manager only while a tool has the mouse, as the
        /// native input handler passes it: a press, then moves, then a release.
        /// </summary>
        private void HandlePointer(double x, double y, Gdk.ModifierType state)
        {
            if (!isCapturing)
            {
                return;
            }
            // Buttons 1 and 3 are read as left and right; other buttons are ignored.
            bool isLeftDown = (state & Gdk.ModifierType.Button1Mask) != 0;
            bool isRightDown = (state & Gdk.ModifierType.Button3Mask) != 0;
            // A change in the left button is sent as down or up before the move, so the manager
            // sees press, move and release in that order. For example, pressing at (10,20) gives a
            // state with Button1Mask while wasLeftDown is false, so HandleMouseDown(0,10,20) is
            // sent, then HandleMouseMove(0,10,20,true,false). The right button is reported only as
            // a flag on moves.
            if (isLeftDown && !wasLeftDown)
            {
                // The int cast truncates the coordinates to whole pixels; 0 is the local device.
                annotationManager.HandleMouseDown(0, (int)x, (int)y);
            }
            else if (!isLeftDown && wasLeftDown)
            {
                annotationManager.HandleMouseUp(0, (int)x, (int)y);
            }
            annotationManager.HandleMouseMove(0, (int)x, (int)y, isLeftDown, isRightDown);
            // Updated only for forwarded events, because the early return above skips it.
            wasLeftDown = isLeftDown;
        }

        /// <summary>
        /// A button event carries the state from before it: the pressed or released button is
        /// added or taken away.
        /// </summary>
        private static Gdk.ModifierType ButtonState(uint button, bool pressed, Gdk.ModifierType state)
        {
            // Maps button 1 to Button1Mask and button 3 to Button3Mask; any other button gives an
            // empty mask and leaves the state unchanged. For example, releasing button 3 while
            // button 1 is held: the state has both masks, ~Button3Mask clears the right one, and
            // the left one stays set.
            Gdk.ModifierType mask = button == 1 ? Gdk.ModifierType.Button1Mask : button == 3 ? Gdk.ModifierType.Button3Mask : 0;
            return pressed ? state | mask : state & ~mask;
        }

        private static Gdk.Pixbuf ToPixbuf(Bitmap bitmap)
        {
            Gdk.Pixbuf pixbuf = new Gdk.Pixbuf(Gdk.Colorspace.Rgb, true, 8, bitmap.Width, bitmap.Height);
            // The whole bitmap is converted at once, in the same byte order as Display's partial
            // copies.
            CopyToPixbuf(bitmap, new Rectangle(0, 0, bitmap.Width, bitmap.Height), pixbuf);
            return pixbuf;
        }

        private static void CopyToPixbuf(Bitmap bitmap, Rectangle rect, Gdk.Pixbuf pixbuf)
        {
            // Locking rect makes Scan0 point at its top-left pixel, so y*Stride walks the rect's
            // rows. Format32bppArgb lays each pixel out in memory as B, G, R, A.
            BitmapData data = bitmap.LockBits(rect, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            try
            {
                // Holds one row of the rect and is reused for every row.
                byte[] row = new byte[rect.Width * 4];
                for (int y = 0; y < rect.Height; y++)
                {
                    Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, row.Length);
                    // Swapping bytes 0 and 2 of each pixel turns B,G,R,A into R,G,B,A, the order
                    // an 8-bit RGBA pixbuf expects; alpha stays in place.
                    for (int i = 0; i < row.Length; i += 4)
                    {
                        byte b = row[i];
                        row[i] = row[i + 2];
                        row[i + 2] = b;
                    }
                    // The pixbuf is addressed in full-image coordinates. For a rect at (10,5), row
                    // y goes to row 5+y starting at byte 40, which assumes 4 channels, as in the
                    // pixbufs made by Display and ToPixbuf.
                    Marshal.Copy(row, 0, pixbuf.Pixels + (rect.Y + y) * pixbuf.Rowstride + rect.X * 4, row.Length);
                }
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
        }

        private static Bitmap FromPixbuf(Gdk.Pixbuf pixbuf)
        {
            Bitmap bitmap = new Bitmap(pixbuf.Width, pixbuf.Height, PixelFormat.Format32bppArgb);
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, pixbuf.Width, pixbuf.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            try
            {
                // A pixbuf read from the screen may have 3 channels with no alpha, or 4, so each
                // pixel is indexed by the channel count.
                int channels = pixbuf.NChannels;
                // Only the pixel bytes are read; any rowstride padding at the end of a pixbuf row
                // is left out.
                byte[] source = new byte[pixbuf.Width * channels];
                byte[] row = new byte[pixbuf.Width * 4];
                for (int y = 0; y < pixbuf.Height; y++)
                {
                    Marshal.Copy(pixbuf.Pixels + y * pixbuf.Rowstride, source, 0, source.Length);
                    for (int x = 0; x < pixbuf.Width; x++)
                    {
                        // R,G,B(,A) is rewritten as B,G,R,A. With 3 channels, pixel x=2 takes
                        // source bytes 6 to 8 and gets alpha 255, which is fully opaque.
                        row[x * 4] = source[x * channels + 2];
                        row[x * 4 + 1] = source[x * channels + 1];
                        row[x * 4 + 2] = source[x * channels];
                        row[x * 4 + 3] = channels == 4 ? source[x * channels + 3] : (byte)255;
                    }
                    Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, row.Length);
                }
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
            return bitmap;
        }
    }
}
