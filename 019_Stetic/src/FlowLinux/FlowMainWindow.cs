using System;
using System.Collections.Generic;
using Gtk;
using Spinnaker.Core;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Utility;
using garviNo.Flow;
using garviNo.Flow.Messages;
using garviNo.Flow.ViewModels;
using garviNo.FlowUtils;
using garviNo.LinuxSupport;

namespace FlowLinux
{
    /// <summary>
    /// The Flow main window: starts the application, shows MainViewModel in MainView.html and
    /// keeps one window for each view model that the EventWindows messages open.
    /// </summary>
    public class FlowMainWindow : FlowWindow
    {
        private static IMessageRouter messageRouter;

        private readonly List<FlowWindow> _windows = new List<FlowWindow>();
        private FlowWindow _notificationWindow;
        private FlowWindow _editQuestionWindow;
        private FlowWindow _contentEditorWindow;

        public FlowMainWindow() : base("Flow", "MainView.html", null)
        {
            // The container is configured from the Flow assembly and the platform assembly is set
            // before Start, so startup finds both the application and the Linux types.
            ApplicationContainer.Instance.Reconfigure(typeof(FlowApplication).Assembly);
            IApplication application = ApplicationContainer.Instance.ResolveConcrete<IApplication>();
            application.PlatformSupportAssembly = typeof(LinuxFingerprint).Assembly;
            application.Start();
            // File dialogs take their parent window from the platform host.
            ApplicationContainer.Instance.ResolveConcrete<IPlatformHost>().PlatformGUIAnchor = this;

            messageRouter = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
            messageRouter.AddHandler<EventWindowsMainViewMessage>(msg => HandleEvent(msg.Event));
            messageRouter.AddHandler<HideAndShowMainFormMessage>(msg => HandleEvent(msg.show ? EventWindows.Open : EventWindows.Hide));
            messageRouter.AddHandler<MainWindowCloseMessage>(msg => InvokeOnUISafeThread(Exit));
            DeleteEvent += (o, args) =>
            {
                Exit();
                args.RetVal = true;
            };

            // The windows and their view models are made once, before the main view, so that the
            // view models' own handlers of the open messages are in place when the first one comes.
            AddWindow<EventWindowsUsersManagementMessage>("UsersManagementView.html", new UsersManagementViewModel(), msg => msg.Event);
            AddWindow<EventWindowsSessionManagement>("SessionResultsView.html", new SessionResultsMainViewModel(), msg => msg.Event);
            AddWindow<EventWindowsTestResultsMessage>("TestResultsView.html", new TestResultsMainViewModel(), msg => msg.Event);
            AddWindow<EventWindowsQuestionStatisticsMessage>("QuestionStatisticsView.html", new QuestionStatisticsMainViewModel(), msg => msg.Event);
            AddWindow<EventWindowsResponseGridMessage>("ResponseGridView.html", new ResponseGridViewModel(), msg => msg.Event);
            AddWindow<EventWindowsTestMessage>("TestView.html", new TestViewModel(), msg => msg.Event);
            AddWindow<EventWindowsNotificationsHistoryMessage>("NotificationsHistoryView.html", new NotificationsHistoryViewModel(), msg => msg.Event);
            FlowWindow settings = AddWindow<EventWindowsSettingsPanelMessage>("SettingsView.html", new SettingsViewModel(),
                msg => msg.Event == EventWindows.OpenSettingsPanel ? EventWindows.Open : msg.Event);
            messageRouter.AddHandler<EventWindowsSettingsVpadMessage>(msg => settings.HandleEvent(msg.Event));
            AddWindow<EventwindowsLicenseInfoMessage>("LicenseInfoView.html", new LicenseInfoViewModel(), msg => msg.Event);
            AddWindow<EventWindowsAboutUsMessage>("AboutUsView.html", new AboutUsViewModel(), msg => msg.Event);
            AddWindow<EventWindowsHelpMessage>("HelpView.html", new HelpViewModel(), msg => msg.Event);
            AddWindow<EventWindowsTagEditorMessage>("TagEditorView.html", new TagEditorViewModel(), msg => msg.Event);
            AddWindow<EventWindowsHomeworkMessage>("HomeworkView.html", new LogginHomeWorkViewModel(), msg => msg.Event);
            // The session controller opens assisted registration with AssistedRegistryChange and ends it with HomeButtonClicked.
            AddWindow<EventWindowsAssistedRegistryMessage>("AssistedRegistryView.html", new AssistedRegistryViewModel(),
                msg => msg.Event == EventWindows.AssistedRegistryChange ? EventWindows.Open : msg.Event == EventWindows.HomeButtonClicked ? EventWindows.Close : msg.Event);
            FlowWindow screenshot = AddWindow<EventWindowsPartialScreenshotMessage>("PartialScreenshotView.html", new PartialScreenshotViewModel(), msg => msg.Event);
            // A partial screenshot request hands the capture and its callbacks to the view model and opens its window.
            messageRouter.AddHandler<PartialScreenshotRequestedMessage>(msg => InvokeOnUISafeThread(() =>
            {
                ((PartialScreenshotViewModel)screenshot.ViewModel).setActionData(msg.captureFilename, msg.successCallback, msg.cancelCallback);
                screenshot.HandleEvent(EventWindows.Open);
            }));
            // The LMS connection view model closes its window with LMSConnection (after sign-in too).
            AddWindow<EventWindowsLmsConnectMessage>("LMSConnectionView.html", new LMSConnectionViewModel(),
                msg => msg.Event == EventWindows.LMSConnection ? EventWindows.Close : msg.Event);
            AddWindow<EventWindowsLMSConnectionGroupMessage>("LMSConnectionGroupsView.html", new LMSConnectionGroupsViewModel(), msg => msg.Event);
            AddWindow<EventWindowsLmsUploadStudentGradesMessage>("LmsUploadStudentGradesView.html", new LmsUploadStudentGradesViewModel(), msg => msg.Event);
            // The content viewer is handed the question it opens for, before it shows.
            ContentViewerViewModel contentViewer = new ContentViewerViewModel();
            messageRouter.AddHandler<EventWindowsContentViewerMessage>(msg => { if (msg.Event == EventWindows.Open) contentViewer.SetContent(msg.quest); });
            AddWindow<EventWindowsContentViewerMessage>("ContentViewerView.html", contentViewer, msg => msg.Event);
            // Touch mode has a main window of its own; FlowTouchMain goes to it and FlowMain back.
            AddWindow<EventWindowOpenTouchModeMessage>("MainTouchView.html", new MainTouchViewModel(),
                msg => msg.Event == EventWindows.FlowTouchMain ? EventWindows.Open : msg.Event == EventWindows.FlowMain ? EventWindows.Close : msg.Event);
            // The minimized pad stands for the main window: minimizing hides the main window and
            // shows the pad, restoring (or closing the pad) hides the pad and shows the main window.
            FlowWindow pad = AddWindow<MinimiceMainMessage>("ExtendMinimiceView.html", new ExtendMinimiceViewModel(), msg => EventWindows.Open);
            messageRouter.AddHandler<MinimiceMainMessage>(msg => HandleEvent(EventWindows.Hide));
            messageRouter.AddHandler<DesMinimiceMainMessage>(msg =>
            {
                pad.HandleEvent(EventWindows.Close);
                HandleEvent(EventWindows.Open);
            });
            pad.DeleteEvent += (o, args) => messageRouter.HandleMessage(new DesMinimiceMainMessage());

            // The question editors get a new view model for each question they open; a finished
            // edit (Question) or Close hides them.
            messageRouter.AddHandler<EventWindowsEditQuestionMessage>(msg => InvokeOnUISafeThread(() =>
            {
                if (msg.Event == EventWindows.Open || msg.Event == EventWindows.NewQuestion)
                    OpenEditor(ref _editQuestionWindow, "EditEditorView.html", new EditEditorViewModel(msg.InternalId));
                else if (msg.Event == EventWindows.Question || msg.Event == EventWindows.Close)
                    _editQuestionWindow?.Hide();
            }));
            messageRouter.AddHandler<EventWindowsEditQuestionImpromtuMessage>(msg => InvokeOnUISafeThread(() =>
            {
                if (msg.Event == EventWindows.EditQuestion)
                    OpenEditor(ref _editQuestionWindow, "EditEditorView.html", new EditEditorViewModel(msg.quest));
                else if (msg.Event == EventWindows.Question || msg.Event == EventWindows.Close)
                    _editQuestionWindow?.Hide();
            }));
            messageRouter.AddHandler<EventWindowsTagContentEditorMessage>(msg => InvokeOnUISafeThread(() =>
            {
                if (msg.Event == EventWindows.Edit)
                    OpenEditor(ref _contentEditorWindow, "TagContentEditorView.html", new TagQuestionContentEditorViewModel(msg.QuestionDefinition));
                else
                    _contentEditorWindow?.HandleEvent(msg.Event);
            }));

            // Notifications pop up in their own window, shown and sized as the notification
            // centre asks.
            _notificationWindow = new FlowWindow("Flow", "NotificationCenterView.html", new NotificationCenterViewModel());
            _notificationWindow.TransientFor = this;
            _notificationWindow.InitWindow();
            messageRouter.AddHandler<NotificationCenterChangeMessage>(HandleNotificationCenterChangeMessage);

            ViewModel = new MainViewModel();
            InitWindow();
            ShowAll();
        }

        private FlowWindow AddWindow<TMessage>(string view, ViewModel viewModel, Func<TMessage, EventWindows> eventOf)
        {
            FlowWindow window = new FlowWindow("Flow", view, viewModel);
            window.TransientFor = this;
            _windows.Add(window);
            messageRouter.AddHandler<TMessage>(msg => window.HandleEvent(eventOf(msg)));
            return window;
        }

        private void OpenEditor(ref FlowWindow window, string view, ViewModel viewModel)
        {
            if (window != null)
            {
                window.Destroy();
            }
            window = new FlowWindow("Flow", view, viewModel);
            window.TransientFor = this;
            window.ShowWindow();
        }

        private void HandleNotificationCenterChangeMessage(NotificationCenterChangeMessage msg)
        {
            InvokeOnUISafeThread(() =>
            {
                if (msg.forceVisible && msg.visible)
                {
                    _notificationWindow.ShowAll();
                }
                else
                {
                    _notificationWindow.Hide();
                }
            });
        }

        /// <summary>
        /// Closing the main window ends the program; the services are told first, so the session
        /// ends and the servers stop.
        /// </summary>
        private void Exit()
        {
            messageRouter.HandleMessage(new ApplicationExitMessage());
            Application.Quit();
        }
    }
}
