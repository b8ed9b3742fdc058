using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

using Gdk;
using Gtk;

using SteamPunkMessaging;

using Spinnaker.Bridge.Linux;

using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Utility;

using garviNo.Desktop;

using Bitmap = System.Drawing.Bitmap;
using Rectangle = System.Drawing.Rectangle;
using Window = Gtk.Window;


namespace garviNo.LinuxSupport
{
    public class LinuxPlatformHost : IPlatformHost, IVideoFeedSource
    {
        private static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(LinuxPlatformHost));

        private static ClipboardDataObject currentDataObject = null;

        private static Encoding _encoding = Encoding.UTF8;

        private static uint targetIdCounter = 0;

        /// <summary>Held for the life of the process, since native code keeps calling it.</summary>
        private static readonly System.Action createTagHandler = HandleCreateTagRequest;

        private static Dictionary<string, object> clipboardContents;

        private Bitmap capturedScreen = null;

        /// <summary>The thread that made the host, the one running the GTK main loop.</summary>
        private readonly Thread mainThread = Thread.CurrentThread;

        public LinuxPlatformHost ()
        {
            ApplicationContainer.Instance.ResolveConcrete<IVideoFeed>().Source = this;
            LinuxSpinnakerConfiguration.Init();
            UseNativeExit = true;
        }

        #region Native Calls

        [DllImport("CornerstoneNativeSupport", EntryPoint = "CaptureScreen")]
        static extern void CaptureScreenNative(int width, int height, IntPtr pPixels);

        [DllImport("CornerstoneNativeSupport", EntryPoint = "ShowNativeDraggableView")]
        static extern void ShowNativeDraggableView(string tagImagePath, int x, int y, int width, int height);

        [DllImport("CornerstoneNativeSupport", EntryPoint = "HideNativeDraggableView")]
        static extern void HideNativeDraggableView();

        [DllImport("CornerstoneNativeSupport", EntryPoint = "SetDraggableImageFilename")]
        static extern void SetNativeDraggableImageFilename([MarshalAs(UnmanagedType.LPTStr)] string filename);

        [DllImport("CornerstoneNativeSupport", EntryPoint = "RegisterCreateTagHandler")]
        static extern void RegisterCreateTagHandler(System.Action handler);

        [DllImport("CornerstoneNativeSupport", EntryPoint = "ShowDeferredErrorMessage")]
        static extern void ShowDeferredErrorMessageNative(string title, string body);

        [DllImport("CornerstoneNativeSupport", EntryPoint = "ShutdownLinux")]
        static extern void ShutdownLinux();
        
        [DllImport("CornerstoneNativeSupport", EntryPoint = "LaunchElevatedProcess")]
        static extern bool LaunchElevatedProcessNative(
                string filename,
                string arg1, 
                string arg2,
                string arg3,
                string arg4,
                string arg5, 
                string arg6, 
                string arg7,
                string arg8);

        #endregion

        #region IPlatformHost Implementation

	    public void UnloadDMKexts()
        { }

        public IDragDropHandler DragDropHandler { get; set; }

        public bool UseNativeExit { get; set; }

        public object PlatformGUIAnchor { get; set; }

        public void ShowDeferredErrorMessage(string title, string body)
        {
            ShowDeferredErrorMessageNative(title, body);
        }

        static void HandleCreateTagRequest()
        {
            // Get tag filename
            string tagFilename = ApplicationContainer.Instance.ResolveConcrete<ISpectrumTagManager>().GetLastTagFilename();
            
            // Set draggable filename
            SetNativeDraggableImageFilename(tagFilename);
            log.Debug("Handled tag request [" + tagFilename + "]");
        }

        public void HandleInitializationStepComplete(InitializationStep step)
        {
            if (step == InitializationStep.AllComplete)
            {
                LinuxInputAutomationManager.Init();
                log.Debug("Registering tag handler");
                // Registered only after service proxies are set up, since the handler resolves the
                // tag manager from the container.
                RegisterCreateTagHandler(createTagHandler);
                log.Debug("Tag handler registered");
            }
        }
        
        public void SetSystemCursor(SystemCursor cursor)
        { }

        public void ShowDraggableImage(int x, int y, int width, int height, string imagePath)
        {
            ShowNativeDraggableView(imagePath, x, y, width, height);
        }

        public void HideDraggableImage()
        {
            HideNativeDraggableView();
        }

        public int ScreenWidth
        {
            get { return Gdk.Screen.Default.Width; }
        }

        public int ScreenHeight
        {
            get { return Gdk.Screen.Default.Height; }
        }

        public void ExitApplication()
        {
            if (UseNativeExit)
            {
                // The database is locked before the native shutdown because that call does not
                // return through the managed shutdown messages.
                ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().LockDatabase();
                ShutdownLinux();
            }
            else
            {
                // Shutting-down is announced before shutdown, and the database is locked only
                // after listeners have handled both.
                ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(new ShuttingdownMessage());
    		    ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(new ShutdownMessage());
    		    ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().LockDatabase();
    		    Gtk.Application.Quit();
            }
        }

        #endregion

        #region IVideoFeedSource Implementation

        private Bitmap CaptureVideoFrameImpl()
        {
            Gdk.Window gdkWindow = Gdk.Global.DefaultRootWindow;

            if (gdkWindow != null)
            {
                Pixbuf pb = new Pixbuf(Colorspace.Rgb, false, 8, gdkWindow.Screen.Width, gdkWindow.Screen.Height);
                pb.GetFromDrawable(gdkWindow, Colormap.System, 0, 0, 0, 0, gdkWindow.Screen.Width, gdkWindow.Screen.Height);

                TypeConverter tc = TypeDescriptor.GetConverter(typeof(Bitmap));
                // The pixbuf is round-tripped through PNG bytes so the System.Drawing converter
                // can build a Bitmap from it.
                capturedScreen = (Bitmap)tc.ConvertFrom(pb.SaveToBuffer("png"));
            }
           
            return capturedScreen;
        }

        /// <summary>
        /// Optimized Capture video frame for a given rectangle
        /// </summary>
        public Bitmap CaptureVideoFrame(Rectangle rect)
        {
            // Clear previous capture - if any
            capturedScreen = null;

            // Flushing queued events first lets earlier invocations run before the capture is
            // queued behind them.
            while (Gtk.Application.EventsPending())
            { 
                Gtk.Application.RunIteration(false); 
            }

            // The capture itself must run on the GTK main thread, so it is queued there and this
            // thread pumps pending events until the callback has set capturedScreen.
            InvokeOnMainThread(() =>
            {
                CaptureVideoFrameImpl(rect);
            });

            // Waits at most 800 rounds of 40 ms, about 32 seconds; if the capture never lands,
            // null is returned and callers must handle it.
            for (int i = 0; i < 800 && capturedScreen == null; i++)
            {
                while (Gtk.Application.EventsPending())
                { 
                    Gtk.Application.RunIteration(false); 
                }
			
                System.Threading.Thread.Sleep(40);
            }
            
            return capturedScreen;
        }

        private Bitmap CaptureVideoFrameImpl(Rectangle rect)
        {
            Gdk.Window gdkWindow = Gdk.Global.DefaultRootWindow;
            // Throws if no toplevel window exists, since getActiveWindow indexes the first entry
            // of an empty list.
            Gtk.Window window = getActiveWindow();

            int x = 0, y = 0;
            window.GetPosition(out x, out y);
            
            // The rectangle arrives relative to the active window and is shifted by that window's
            // position into root-window coordinates, e.g. (10,20) in a window at (100,50) becomes
            // (110,70).
            rect = new Rectangle(rect.Left + x, rect.Top + y, rect.Width, rect.Height);
            
            if (gdkWindow != null)
            {
                Pixbuf pb = new Pixbuf(Colorspace.Rgb, false, 8, rect.Width, rect.Height);
                pb.GetFromDrawable(gdkWindow, Colormap.System, rect.Left, rect.Top, 
                                                               0, 0, rect.Width, rect.Height);

                TypeConverter tc = TypeDescriptor.GetConverter(typeof(Bitmap));
                capturedScreen = (Bitmap)tc.ConvertFrom(pb.SaveToBuffer("png"));
            }

            return capturedScreen;
        }

        public Bitmap CaptureVideoFrame()
        {
            // Clear previous capture - if any
            capturedScreen = null;

            while (Gtk.Application.EventsPending())
            { 
                Gtk.Application.RunIteration(false); 
            }
            
            InvokeOnMainThread(() =>
            {
                CaptureVideoFrameImpl();
            });

            // Waits at most 400 rounds of 20 ms, about 8 seconds, before giving up and returning
            // null.
            for (int i = 0; i < 400 && capturedScreen == null; i++)
            {
                while (Gtk.Application.EventsPending())
                { 
                    Gtk.Application.RunIteration(false); 
                }
			
                System.Threading.Thread.Sleep(20);
            }
            
            return capturedScreen;
        }

        #endregion

		public bool LaunchElevatedProcess(string filename, params string [] args)
		{
		    // The native call takes exactly eight argument slots; unused ones are filled with
		    // empty strings. More than eight args throws an index error.
		    string [] argMap = new string[8];
		    for (int a = 0; a < 8; a++)
				argMap[a] = String.Empty;
		    for (int i = 0; i < args.Length; i++)
				argMap[i] = args[i];
				
		    return LaunchElevatedProcessNative(
		        filename,
		        argMap[0],
		        argMap[1],
		        argMap[2],
		        argMap[3],
		        argMap[4],
		        argMap[5],
		        argMap[6],
		        argMap[7]
		        );
		}

        /// <param name="work">The task to accomplish on the main thread</param>
        public void InvokeOnMainThread (System.Action work)
        {
            // On the main thread, or within the main loop's work, the work runs now, so it is done on return.
            if (Thread.CurrentThread == mainThread || GLib.MainContext.Depth > 0)
            {
                work ();
                return;
            }

            // From another thread the work is queued on the main loop, and this thread waits until it has run.
            using (ManualResetEvent done = new ManualResetEvent (false))
            {
                InvokeAsyncOnMainThread (() =>
                {
                    try
                    {
                        work ();
                    }
                    finally
                    {
                        done.Set ();
                    }
                });
                done.WaitOne ();
            }
        }

        public void InvokeAsyncOnMainThread (System.Action work)
        {
            try
            {
                // Work is queued, not run, so exceptions thrown inside work are not caught by this
                // try block.
                Gtk.Application.Invoke ((o, r) => { work (); });
            }
            catch (Exception e)
            {
                log.Warn ("Error while invoking on main thread", e);
            }
        }

        public void BeginDrag(string data)
        {
            ClipboardDataObject cdo = new ClipboardDataObject();
            cdo.addData(ClipboardDataObject.Formats.STRING, data);
            InvokeOnMainThread(() => BeginDrag(cdo));
        }

        public void BeginDrag(Rectangle screenArea)
        {
            // Blocks until the capture completes; a null bitmap after timeout makes the Save below
            // throw.
            Bitmap bmp = CaptureVideoFrame(screenArea);
            string filename = Path.Combine(ApplicationContainer.Instance.ResolveConcrete<IPlatformPathManager>().DefaultDataPath, "garviNoDraggedImage.png");
            // Each drag overwrites the same file in the default data path, so an earlier drag's
            // image is replaced.
            bmp.Save(filename);
            ClipboardDataObject cdo = new ClipboardDataObject();
            cdo.addData(ClipboardDataObject.Formats.FILE, filename);
            InvokeOnMainThread(() => BeginDrag(cdo));
        }

        private static Window getActiveWindow()
        {
            // find the window with focus
            foreach (Window w in Window.ListToplevels())
            {
                if (w.HasToplevelFocus)
                {
                    return w;
                }
            }
            //if none? take the first one)?!
            return Window.ListToplevels()[0];
        }

        public void BeginDrag(ClipboardDataObject data)
        {
            Window target = getActiveWindow();
            Console.WriteLine("BeginDrag:" + target + "-->" + target.Children[0]);
            Console.WriteLine("Thread:"+Thread.CurrentThread.ManagedThreadId);
            // Detaching before attaching keeps exactly one handler on the widget, however often a
            // drag starts.
            target.Children[0].DragDataGet -= HandleWidgetDragDataGet;
            target.Children[0].DragDataGet += HandleWidgetDragDataGet;
            // Static state read by the drag-data handler, so only the most recent drag's data is
            // served. The clipboard's table is put back once the drag's targets are built, so a
            // drag leaves what was copied to be pasted.
            currentDataObject = data;
            Dictionary<string, object> copied = clipboardContents;
            clipboardContents = new Dictionary<string, object>();
            // Without a current GTK event a null-handle event is passed in its place; the drag
            // uses mouse button 1 and offers copy only.
            Gtk.Drag.Begin(target.Children[0], new Gtk.TargetList(BuildTargetTable(data)), Gdk.DragAction.Copy, 1, Gtk.Global.CurrentEvent ?? new Gdk.Event(IntPtr.Zero));
            clipboardContents = copied;
        }

        public static void HandleWidgetDragDataGet(object o, DragDataGetArgs args)
        {
            SetDragData(currentDataObject, args);
        }

        public static void SetDragData(ClipboardDataObject dataObject, DragDataGetArgs args)
        {
            foreach (ClipboardDataObject.Formats f in dataObject.getData().Keys)
            {
                SetSelectionData(args.SelectionData, f, dataObject.getData()[f]);
            }
        }

        public static void SetSelectionData(SelectionData data, ClipboardDataObject.Formats format, object val)
        {
            // Null values are skipped, leaving that format absent from the selection.
            if (val == null)
            {
                return;
            }
            if (format == ClipboardDataObject.Formats.STRING)
            {
                data.Text = (string)val;
            }
            else if (format == ClipboardDataObject.Formats.HTML)
            {
                // Ignore the indexing - you need an html fragment in a specific format for things to paste properly - this stream should already contain this formatting.
                MemoryStream stream = (MemoryStream)val;
                data.Set(Gdk.Atom.Intern("text/html", false), 8, stream.ToArray());
            }
            else if (format == ClipboardDataObject.Formats.FILE)
            {
                //image file paths are passed as a relative URL in a text/uri-list - let's pretend this is actually
                //a real path so that we can drop the image onto a browser window!
                //See http://www.iana.org/assignments/media-types/text/uri-list
                string url = System.Web.HttpUtility.UrlDecode("file://" + (string)val);
                data.Set(Gdk.Atom.Intern("text/uri-list", false), 8, Encoding.UTF8.GetBytes(url));
            }
            else if (format == ClipboardDataObject.Formats.FILE_ARRAY)
            { //See http://www.iana.org/assignments/media-types/text/uri-list
                string text = string.Empty;

                foreach (string filePath in (string[])val)
                {
                    if (text != string.Empty)
                    {
                        text += "\n";
                    }

                    text += System.Web.HttpUtility.UrlDecode("file://" + filePath);
                }
                data.Set(Gdk.Atom.Intern("text/uri-list", false), 8, Encoding.UTF8.GetBytes(text));
            }
        }

        public bool setClipboardData(ClipboardDataObject dataObject)
        {
            Gtk.Clipboard clipboard = Clipboard.Get(Atom.Intern("CLIPBOARD", false));

            // A fresh table is built per copy; the target entries created below fill it keyed by
            // target name.
            clipboardContents = new Dictionary<string, object>();
            TargetEntry[] targets = BuildTargetTable(dataObject);
            clipboard.SetWithData(targets, GetClipboardContent_Get, GetClipboardContent_Func);
            
            return true; 
        }

        private void GetClipboardContent_Get(Clipboard clipboard, SelectionData selection, uint info)
        {
            Console.WriteLine ("HANDLE GetClipboardContent for " + (string)selection.Target);
            // Throws if GTK asks for a target that was not recorded in clipboardContents when the
            // data was set. Text is recorded as a string and set through GTK, which writes it in the
            // encoding of the target asked for (UTF-8, Latin-1 for STRING, compound text).
            if (clipboardContents[selection.Target.Name] is string)
            {
                selection.Text = (string)clipboardContents[selection.Target.Name];
            }
            else
            {
                selection.Set (selection.Target, 8, (byte[])clipboardContents[selection.Target.Name]);
            }
        }

        private void GetClipboardContent_Func(Clipboard clipboard)
        {
            // just so that Gtk can store the target list
        }

        /// <summary>
        /// Also fills clipboardContents as a side effect, so it must be called after that
        /// dictionary is reset.
        /// </summary>
        public static TargetEntry[] BuildTargetTable(ClipboardDataObject cdo)
        {
            List<Gtk.TargetEntry> returnVal = new List<Gtk.TargetEntry>();

            foreach (ClipboardDataObject.Formats f in cdo.getData().Keys)
            {
                TargetEntry[] entries = CreateTargetEntries(cdo, f);
                if (entries != null)
                {
                    returnVal.AddRange(entries);
                }
            }
            return returnVal.ToArray();
        }

        private static TargetEntry[] CreateTargetEntries(ClipboardDataObject cdo, ClipboardDataObject.Formats format)
        {
            TargetEntry[] targets = null;

            // Every call consumes a new id, so ids stay unique across formats and calls within
            // this process.
            uint index = targetIdCounter++;

            if (format == ClipboardDataObject.Formats.STRING)
            {
                Gtk.TargetList list = new TargetList();
                list.AddTextTargets(index);
                targets = (TargetEntry[])list;
                foreach (TargetEntry entry in targets)
                {
                    // Every text target returned by GTK maps to the same text, which the get handler
                    // encodes for the target asked for.
                    clipboardContents[entry.Target] = (string)cdo.getData()[ClipboardDataObject.Formats.STRING];
                }
            }
            else if (format == ClipboardDataObject.Formats.HTML)
            {
                Gdk.Atom targetStr = Atom.Intern("text/html", false);
                targets = new TargetEntry[] { new TargetEntry((string)targetStr, 0, index) };
                MemoryStream stream = (MemoryStream)cdo.getData()[ClipboardDataObject.Formats.HTML];
                clipboardContents[targetStr.Name] = stream.ToArray();   
                
            }
            else if (format == ClipboardDataObject.Formats.FILE)
            {
                             
                string filepath = (string)cdo.getData()[format]; //Nautilus/Gnome (supported by Linux) uses a path to a file rather than a binary (like OS X) - so let's just push out that filename (for now)
                
                string val = "copy"; //format? maybe arbitrary and ignored....
                val += "\nfile://" + System.Web.HttpUtility.UrlDecode(filepath);
                
                //Ordering/time of addition seems to be a factor here in determining what data is available at the target.  
                //Assuming you care about dragging to a specific target (as apposed to using clipboard (copy & paste)), then
                //Putting text/uri-data first will prevent nautilus (dragging into a file manager) from working, while putting
                //it first leads to no content being dropped onto Firefox or KDE's KWrite files (but works under Chrome)
                TargetEntry gnomeList = new TargetEntry(  "x-special/gnome-copied-files", 0, index);
                clipboardContents[gnomeList.Target] = _encoding.GetBytes(val); 
                TargetEntry uriList = new TargetEntry("text/uri-list", 0, index);
                clipboardContents[uriList.Target] = _encoding.GetBytes(val);
                targets = new TargetEntry [] { gnomeList, uriList };
                
            }
            else if (format == ClipboardDataObject.Formats.FILE_ARRAY)
            {

                string[] filepaths = (string[])cdo.getData()[format]; //Nautilus/Gnome (supported by Linux) uses a path to a file rather than a binary (like OS X) - so let's just push out that filename (for now)
                
                string val = "copy"; //format? maybe arbitrary and ignored....
                foreach(string path in filepaths )
                {
                    val += "\nfile://" + System.Web.HttpUtility.UrlDecode(path);
                }
                
                //Ordering/time of addition seems to be a factor here in determining what data is available at the target.  
                //Assuming you care about dragging to a specific target (as apposed to using clipboard (copy & paste)), then
                //Putting text/uri-data first will prevent nautilus (dragging into a file manager) from working, while putting
                //it first leads to no content being dropped onto Firefox or KDE's KWrite files (but works under Chrome)
                TargetEntry gnomeList = new TargetEntry(  "x-special/gnome-copied-files", 0, 0); //spec requires single target
                clipboardContents[gnomeList.Target] = _encoding.GetBytes(val); 
                TargetEntry uriList = new TargetEntry("text/uri-list", 0, 0); //spec requires single target
                clipboardContents[uriList.Target] = _encoding.GetBytes(val);
                targets = new TargetEntry [] { gnomeList, uriList };
                
            }
            else
            {
                
            }
            // Formats other than these four yield null, which BuildTargetTable skips.
            return targets;
        }
    }
}
