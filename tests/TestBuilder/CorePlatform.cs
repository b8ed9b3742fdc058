/*
 * Supplies the platform services that the TestBuilder application asks for when it starts under
 * test. RegisterTypes maps IPlatformHost to CoreHost and IPlatformPathManager to CorePathManager
 * in the shared container. CoreHost reports a fixed 1024×768 screen, does nothing for cursors,
 * dragging, clipboard and exit, and runs main-thread work straight away on the calling thread.
 * CorePathManager places resources and data under one fixed folder in the temp directory.
 */
using System;
using System.Drawing;
using System.IO;
using garviNo.Cornerstone.Configuration;
using Spinnaker.Bridge.Linux;

namespace Tests.TestBuilder
{
    /// <summary>
    /// The platform the TestBuilder jobs run on in these tests: FlowBaseApplication.Start finds this
    /// IPlatformConfiguration in the test assembly. It stands for the desktop host (screens, drag
    /// and drop, clipboard), which the jobs tested here do not use.
    /// </summary>
    public class CorePlatform : IPlatformConfiguration
    {
        public void RegisterTypes()
        {
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IPlatformHost), typeof(CoreHost));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IPlatformPathManager), typeof(CorePathManager));
        }
    }

    public class CoreHost : IPlatformHost
    {
        public CoreHost()
        {
            // As the Linux host does: the bridges are made by the Linux Spinnaker configuration.
            LinuxSpinnakerConfiguration.Init();
        }

        public IDragDropHandler DragDropHandler { get; set; }
        public bool UseNativeExit { get; set; }
        public object PlatformGUIAnchor { get; set; }
        public int ScreenWidth { get { return 1024; } }
        public int ScreenHeight { get { return 768; } }
        public void HandleInitializationStepComplete(InitializationStep step) { }
        public void SetSystemCursor(SystemCursor cursor) { }
        public void ExitApplication() { }
        /// <summary>
        /// Elevated processes are never launched; the call always reports failure.
        /// </summary>
        public bool LaunchElevatedProcess(string filename, params string[] args) { return false; }
        public void ShowDraggableImage(int x, int y, int width, int height, string imagePath) { }
        public void HideDraggableImage() { }
        public void UnloadDMKexts() { }
        public void ShowDeferredErrorMessage(string title, string body) { }
        /// <summary>
        /// Both methods run the action synchronously. Anything a view model posts to the main
        /// thread has therefore finished when its call returns, so tests can assert immediately
        /// afterwards.
        /// </summary>
        public void InvokeOnMainThread(Action a) { a(); }
        public void InvokeAsyncOnMainThread(Action a) { a(); }
        public void BeginDrag(string data) { }
        public void BeginDrag(Rectangle screenshotArea) { }
        public void BeginDrag(ClipboardDataObject data) { }
        /// <summary>
        /// Clipboard writes always report failure.
        /// </summary>
        public bool setClipboardData(ClipboardDataObject dataObject) { return false; }
    }

    public class CorePathManager : PlatformPathManager
    {
        /// <summary>
        /// The folder name is fixed, so the data folder is shared by every test and every run
        /// rather than made fresh each time.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "tbcore-tests");

        public override string ResourcesPath { get { return Path.Combine(root, "Resources"); } }

        public override string DefaultDataPath
        {
            get
            {
                string data = Path.Combine(root, "Data");
                // The data folder is created on every read, so callers can always write into it;
                // CreateDirectory does nothing when the folder already exists. ResourcesPath is
                // never created here.
                Directory.CreateDirectory(data);
                return data;
            }
        }

        /// <summary>
        /// Neither overload calls its callbacks, so a flow that waits for a chosen file never goes
        /// on.
        /// </summary>
        public override void BrowseForFile(string title, BrowseForFileFilterType filterType, Action<string> fileSelectedAction) { }

        public override void BrowseForFile(string title, BrowseForFileFilterType filterType, Action<string> fileSelectedAction, Action closeOrCancelAction) { }
    }
}
