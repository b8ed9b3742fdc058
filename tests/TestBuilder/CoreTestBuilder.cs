/*
 * Builds one started TestBuilder for the whole test run and gives the test classes shared steps
 * that drive it. The constructor's order matters. The container is reconfigured and the
 * application started before the router is resolved. The OS utility instances are registered
 * before ConfigureOSUtilsMessage is handled. The view models and pages exist before the initial
 * test is loaded. Tests then work only through the pages' Call and Set, and give FileDialog its
 * answer before the click that asks for a file.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Messaging;
using garviNo.FlowUtils.messages;
using garviNo.FlowUtils.Services;
using garviNo.TestBuilder;
using garviNo.TestBuilder.Messages;
using garviNo.TestBuilder.Services;
using garviNo.TestBuilder.ViewModels;
using Xunit;

namespace Tests.TestBuilder
{
    /// <summary>
    /// One TestBuilder started for all the job tests, joined as MainClass and MainWindow join it:
    /// container, TBApplication.Start, the OS utilities, the content editor and import view
    /// models, the main view model and the initial test, each view model shown in its view through
    /// the bridge. The windows' part (showing the editor and import views when asked) is done here
    /// on the same messages.
    /// </summary>
    public sealed class CoreTestBuilder
    {
        /// <summary>
        /// Guards the lazy creation of started.
        /// </summary>
        private static readonly object sync = new object();
        /// <summary>
        /// Created on first use and never replaced, so every test class shares one application and
        /// its state.
        /// </summary>
        private static CoreTestBuilder started;

        public readonly CoreFileDialog FileDialog = new CoreFileDialog();
        public readonly CorePrinter Printer = new CorePrinter();
        public TBMainViewModel Main { get; private set; }
        public TBContentEditorViewModel Editor { get; private set; }
        public TBImportViewModel Import { get; private set; }
        public CorePage MainPage { get; private set; }
        public CorePage EditorPage { get; private set; }
        public CorePage ImportPage { get; private set; }
        public IMessageRouter Router { get; private set; }

        public static CoreTestBuilder Started
        {
            get
            {
                // Without the lock, two test classes starting at once could each build a builder
                // over the one ApplicationContainer.Instance.
                lock (sync)
                {
                    return started ?? (started = new CoreTestBuilder());
                }
            }
        }

        public MainController Controller
        {
            // Resolved from the container on every read rather than kept in a field.
            get { return ApplicationContainer.Instance.ResolveConcrete<MainController>(); }
        }

        private CoreTestBuilder()
        {
            // The assert makes a container that resolves some other IApplication fail here, before
            // Start runs.
            ApplicationContainer.Instance.Reconfigure(typeof(TBApplication).Assembly);
            IApplication app = ApplicationContainer.Instance.ResolveConcrete<IApplication>();
            Assert.IsType<TBApplication>(app);
            app.PlatformSupportAssembly = typeof(CorePlatform).Assembly;
            app.Start();

            Router = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
            // These handlers read Editor and Import when a message arrives, not when they are
            // added, so they rely on those properties being assigned further down before any open
            // message is sent.
            Router.AddHandler<EventWindowsContentEditorMessage>(msg =>
            {
                if (msg.EventW == garviNo.FlowUtils.EventWindows.Open) Editor.UpdateViewModel(msg.QuestionDefinition);
            });
            Router.AddHandler<EventWindowsImportMessage>(msg =>
            {
                if (msg.EventW == garviNo.FlowUtils.EventWindows.Open) Import.updateViewModel(msg.TestDefinition, msg.ImportFromPPT);
            });

            // One CoreNoOffice instance is registered for both IImportPPTUtils and IOfficeUtils.
            CoreNoOffice office = new CoreNoOffice();
            ApplicationContainer.Instance.RegisterInstanceAsSingleton<IFileUtils>(FileDialog);
            ApplicationContainer.Instance.RegisterInstanceAsSingleton<IImportPPTUtils>(office);
            ApplicationContainer.Instance.RegisterInstanceAsSingleton<IOfficeUtils>(office);
            ApplicationContainer.Instance.RegisterInstanceAsSingleton<IPrintUtils>(Printer);
            Router.HandleMessage(new ConfigureOSUtilsMessage());

            Editor = new TBContentEditorViewModel();
            EditorPage = new CorePage("TBContentEditorView.html", Editor);
            Import = new TBImportViewModel();
            ImportPage = new CorePage("TBImportView.html", Import);
            Main = new TBMainViewModel();
            MainPage = new CorePage("TBMainView.html", Main);
            // Runs last, once MainPage wraps Main, so whatever the initial load changes reaches a
            // page that tests can drive.
            Controller.LoadInitTest();
        }

        public static string NewPicture()
        {
            // A "N" format GUID gives 32 hex digits without hyphens, so each call gets a new file
            // name in the temp directory. Nothing here deletes the file.
            string file = Path.Combine(Path.GetTempPath(), "tbcore-" + Guid.NewGuid().ToString("N") + ".png");
            // The 64×48 bitmap is filled with one colour. The graphics object is disposed before
            // Save, and the bitmap after it.
            using (Bitmap picture = new Bitmap(64, 48))
            {
                using (Graphics g = Graphics.FromImage(picture))
                {
                    g.Clear(Color.SteelBlue);
                }
                picture.Save(file, ImageFormat.Png);
            }
            return file;
        }

        /// <summary>The first question gets a text and a local picture through the content editor.</summary>
        public void GivePictureToFirstQuestion()
        {
            NewTest();
            // Opening the content editor must block the main view, and the assert checks that
            // before the editor is used.
            MainPage.Call("MainContainterViewModel.QuestionMCVM.OpenSetUpContentClick");
            Assert.True(Main.IsMainBlocked);
            EditorPage.Call("saveHTMLContent", "<b>Which river is this?</b>");
            EditorPage.Call("SetQuesitonContentType", TBContentEditorViewModel.CTIMAGE.ToString());
            // The answer is queued before ImportImageClick, which is the call that asks for a
            // file.
            FileDialog.Answer(NewPicture());
            EditorPage.Call("ContentImageVM.ImportImageClick");
            EditorPage.Call("ContentImageVM.SelectImage");
            EditorPage.Call("SaveChanges");
        }

        /// <summary>A new test of one default question, with nothing unsaved.</summary>
        public void NewTest()
        {
            MainPage.Call("NewTestClick");
            // When NewTestClick raises a popup, accepting it lets the new test go ahead. With no
            // popup, the new test is already in place.
            if (Main.PopupViewModel.Show)
            {
                MainPage.Call("PopupViewModel.ClickAcceptButton");
            }
        }
    }
}
