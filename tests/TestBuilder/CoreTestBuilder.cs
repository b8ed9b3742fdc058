using System;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Messaging;
using garviNo.FlowUtils.messages;
using garviNo.FlowUtils.Services;
using garviNo.TestBuilder;
using garviNo.TestBuilder.Messages;
using garviNo.TestBuilder.Services;
using garviNo.TestBuilder.ViewModels;

namespace Tests.TestBuilder
{
    /// <summary>
    /// One TestBuilder started for all the job tests, joined as MainClass and MainWindow join it:
    /// container, TBApplication.Start, the OS utilities, the content editor and import view
    /// models, the main view model and the initial test. The windows' part (showing the editor and
    /// import views when asked) is done here on the same messages.
    /// </summary>
    public sealed class CoreTestBuilder
    {
        private static readonly object sync = new object();
        private static CoreTestBuilder started;

        public readonly CoreFileDialog FileDialog = new CoreFileDialog();
        public readonly CorePrinter Printer = new CorePrinter();
        public TBMainViewModel Main { get; private set; }
        public TBContentEditorViewModel Editor { get; private set; }
        public TBImportViewModel Import { get; private set; }
        public IMessageRouter Router { get; private set; }

        public static CoreTestBuilder Started
        {
            get
            {
                lock (sync)
                {
                    return started ?? (started = new CoreTestBuilder());
                }
            }
        }

        public MainController Controller
        {
            get { return ApplicationContainer.Instance.ResolveConcrete<MainController>(); }
        }

        private CoreTestBuilder()
        {
            ApplicationContainer.Instance.Reconfigure(typeof(TBApplication).Assembly);
            TBApplication app = new TBApplication();
            app.PlatformSupportAssembly = typeof(CorePlatform).Assembly;
            app.Start();

            Router = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
            Router.AddHandler<EventWindowsContentEditorMessage>(msg =>
            {
                if (msg.EventW == garviNo.FlowUtils.EventWindows.Open) Editor.UpdateViewModel(msg.QuestionDefinition);
            });
            Router.AddHandler<EventWindowsImportMessage>(msg =>
            {
                if (msg.EventW == garviNo.FlowUtils.EventWindows.Open) Import.updateViewModel(msg.TestDefinition, msg.ImportFromPPT);
            });

            CoreNoOffice office = new CoreNoOffice();
            ApplicationContainer.Instance.RegisterInstanceAsSingleton<IFileUtils>(FileDialog);
            ApplicationContainer.Instance.RegisterInstanceAsSingleton<IImportPPTUtils>(office);
            ApplicationContainer.Instance.RegisterInstanceAsSingleton<IOfficeUtils>(office);
            ApplicationContainer.Instance.RegisterInstanceAsSingleton<IPrintUtils>(Printer);
            Router.HandleMessage(new ConfigureOSUtilsMessage());

            Editor = new TBContentEditorViewModel();
            Import = new TBImportViewModel();
            Main = new TBMainViewModel();
            Controller.LoadInitTest();
        }

        /// <summary>A new test of one default question, with nothing unsaved.</summary>
        public void NewTest()
        {
            Main.NewTestClick();
            if (Main.PopupViewModel.Show)
            {
                Main.PopupViewModel.ClickAcceptButton();
            }
        }
    }
}
