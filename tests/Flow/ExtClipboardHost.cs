using System;
using System.Drawing;
using garviNo.Cornerstone.Configuration;

namespace Tests.Flow
{
    /// <summary>
    /// The desktop host as far as the tag editor uses it: keeps what is copied to the clipboard.
    /// </summary>
    public sealed class ExtClipboardHost : IPlatformHost
    {
        public ClipboardDataObject Copied;

        public IDragDropHandler DragDropHandler { get; set; }
        public bool UseNativeExit { get; set; }
        public object PlatformGUIAnchor { get; set; }
        public int ScreenWidth { get { return 1024; } }
        public int ScreenHeight { get { return 768; } }
        public void HandleInitializationStepComplete(InitializationStep step) { }
        public void SetSystemCursor(SystemCursor cursor) { }
        public void ExitApplication() { }
        public bool LaunchElevatedProcess(string filename, params string[] args) { return false; }
        public void ShowDraggableImage(int x, int y, int width, int height, string imagePath) { }
        public void HideDraggableImage() { }
        public void UnloadDMKexts() { }
        public void ShowDeferredErrorMessage(string title, string body) { }
        public void InvokeOnMainThread(Action a) { a(); }
        public void InvokeAsyncOnMainThread(Action a) { a(); }
        public void BeginDrag(string data) { }
        public void BeginDrag(Rectangle screenshotArea) { }
        public void BeginDrag(ClipboardDataObject data) { }

        public bool setClipboardData(ClipboardDataObject dataObject)
        {
            Copied = dataObject;
            return true;
        }
    }
}
