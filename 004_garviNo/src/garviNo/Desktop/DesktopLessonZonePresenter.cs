/*
 * Keeps a desktop lesson zone view in step with the annotation manager, the screenshot manager,
 * the multi-user session and the per-tool settings held by the base presenter. Every path ends in
 * SetLessonZoneState, which rebuilds one LessonZoneViewState from these sources and hands it to
 * the view. Input comes three ways: status-changed events from the two managers, subscribed in the
 * constructor; device messages through the message router, subscribed only between Activate and
 * Deactivate and filtered to this presenter's device id; and direct calls to the overridden
 * presenter commands. Effects on other parts of the program, such as the curtain, screen sorter,
 * screenshot view and busy indicator, are sent as messages to the main destination. Dispose runs
 * Deactivate and then removes the constructor's event and shutdown subscriptions.
 */
using System;

using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Utility;
using garviNo.Device;
using garviNo.Desktop.Annotation;
using static garviNo.Device.ControlMap;
using garviNo.Device.DeviceMessages;
using garviNo.Desktop.Messages;
using garviNo.Desktop.SRS;
using garviNo.Messaging;
using garviNo.Starfish.UsageReporting;
using garviNo.Utility;
using Lightwave.Core;
using Lightwave.Core.AnnotationTools;
using Lightwave.Core.AnnotationTools.Properties;
using Lightwave.Core.Presenters;
using Lightwave.Core.Views;
using SteamPunkMessaging;

namespace garviNo.Desktop
{
    public class DesktopLessonZonePresenter : LessonZonePresenterBase
    {
        /// <summary>
        /// Local record of the curtain state, flipped only by ToggleCurtain. The curtain message
        /// carries no on/off value, so this flag stays correct only while every toggle goes through
        /// ToggleCurtain.
        /// </summary>
        private bool curtainOn;
        /// <summary>
        /// Last visibility actually applied by DisplayScreenSorter. A request to show the sorter in
        /// multi-user mode leaves it unchanged.
        /// </summary>
        private bool screenSorterOn;
        private ILessonZoneView view;
        /// <summary>
        /// Cached screenshot status. It is replaced by manager events and device status requests,
        /// and its counts are zeroed when the class ends.
        /// </summary>
        private ScreenshotManagerStatus currentScreenshotManagerStatus;
        /// <summary>
        /// Starts as an empty instance, so SetLessonZoneState can read it before any event arrives.
        /// HandleRequestLessonZoneStatusMessage passes this same instance to GetStatus instead of
        /// replacing it.
        /// </summary>
        private AnnotationStatus currentAnnotationStatus = new AnnotationStatus();

        /// <summary>
        /// These three services are resolved once, when the type is first used, so the container
        /// must already hold them by then.
        /// </summary>
        private static readonly ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(DesktopLessonZonePresenter));
        private static readonly IUsageLog usageLog = ApplicationContainer.Instance.ResolveConcrete<IUsageLog>();
        private static readonly IUsageRepository usageRepository = ApplicationContainer.Instance.ResolveConcrete<IUsageRepository>();

        public DesktopLessonZonePresenter(ILessonZoneView view, IDeviceTransceiver deviceMessenger)
            : base(view, deviceMessenger)
        {
            // Kept in a settable field behind View; SetAnnotationTool and SetLessonZoneState check
            // it for null before use.
            this.view = view;

            IAnnotationManager annotationManager = ApplicationContainer.Instance.ResolveConcrete<IAnnotationManager>();
            annotationManager.AnnotationStatusChanged += HandleAnnotationStatusChanged;
            // Registers this presenter's device id; the later tool, pen and shape calls to the
            // annotation manager pass the same id.
            annotationManager.RegisterPointerDevice(deviceMessenger.DeviceId);

            IScreenshotManager screenshotManager = ApplicationContainer.Instance.ResolveConcrete<IScreenshotManager>();
            screenshotManager.ScreenshotManagerStatusChanged += HandleScreenshotManagerStatusChanged;

            IMessageRouter messageRouter = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
            // The shutdown handler is added here rather than in Activate, so it stays attached
            // while the presenter is deactivated and is removed only in Dispose.
            messageRouter.AddHandler<ShuttingdownMessage>(HandleShuttingdownMessage);
        }

        public ILessonZoneView View
        {
            get { return view; }
            set { view = value; }
        }

        public override void Activate()
        {
            base.Activate();

            IMessageRouter messageRouter = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
            // These three handlers exist only while active; Deactivate removes exactly the same
            // three.
            messageRouter.AddHandler<ButtonClickDeviceMessage>(HandleButtonClickDeviceMessage);
            messageRouter.AddHandler<RequestLessonZoneStatusDeviceMessage>(HandleRequestLessonZoneStatusMessage);
            messageRouter.AddHandler<PageActiveDeviceMessage>(HandlePageChangedMessage);

            // On activation, an already chosen tool is pushed again to the view and annotation
            // manager; that path also refreshes the state when a device messenger exists. With no
            // tool, only the state is refreshed.
            if (this.CurrentTool != null)
            {
                SetAnnotationTool(this.CurrentTool.ToolType);
            }
            else
            {
                SetLessonZoneState();
            }
        }

        /// <summary>
        /// Update the Annotation Manager from the current tool settings.
        /// </summary>
        private void UpdateAnnotationManagerToolProperties()
        {
            // With no current tool nothing is pushed, and the state is not refreshed either.
            if (this.CurrentTool != null)
            {
                // The shape tool sends its shape and colour. Every other tool sends only its size,
                // which SetBrushSize pairs with the tool's current colour, so the pen still
                // receives both values.
                if (this.CurrentTool.ToolType == AnnotationTool.ShapeTool)
                {
                    this.SetShape(CurrentTool.ShapeProperty.CurrentShape);
                    this.SetColor(CurrentTool.ColorProperty.CurrentColor);
                }
                else
                {
                    this.SetBrushSize(CurrentTool.SizeProperty.CurrentSize);
                }

                this.SetLessonZoneState();
            }
        }

        private void HandleAnnotationStatusChanged(object sender, AnnotationStatusChangedEventArgs e)
        {
            // The whole status object is replaced, so every flag read by SetLessonZoneState comes
            // from the latest event.
            currentAnnotationStatus = e.CurrentStatus;

            SetLessonZoneState();
        }

        private void HandleScreenshotManagerStatusChanged(object sender, ScreenshotManagerStatusChangedEventArgs e)
        {
            // The view state is refreshed only when the status differs from the cached one.
            if (!currentScreenshotManagerStatus.Equals(e.CurrentStatus))
            {
                log.Debug("different screenshot manager status");
                currentScreenshotManagerStatus = e.CurrentStatus;

                SetLessonZoneState();
            }

            // The screenshot view message is sent even when the status did not change, so every
            // event re-announces the screenshot position and count.
            IMessageReceiver messageReceiver = ApplicationContainer.Instance.ResolveConcrete<IMessageReceiver>();
            IMessageDestination messageDestination = MessageTransceiver.MainDestination;
            SetScreenshotViewMessage screenshotViewMessage = new SetScreenshotViewMessage();
            // Visible only while the annotation manager's current view is the screen capture view.
            screenshotViewMessage.IsVisible = ApplicationContainer.Instance.ResolveConcrete<IAnnotationManager>().CurrentView == AnnotationViews.ScreenCaptureView;
            screenshotViewMessage.CurrentScreenshotNumber = currentScreenshotManagerStatus.CurrentScreenshotNumber;
            screenshotViewMessage.NumScreenshotsAvailable = currentScreenshotManagerStatus.ScreenshotCount;
            screenshotViewMessage.CurrentScreenshotType = currentScreenshotManagerStatus.ScreenshotType;

            messageReceiver.SendMessage(messageDestination, screenshotViewMessage);
        }

        public override void ClearAll()
        {
            throw new NotImplementedException();
        }

        public override void ToggleCurtain()
        {
            // The flag is flipped before the message is sent and before the view button is set, so
            // both reflect the new state.
            curtainOn = !curtainOn;

            IMessageReceiver messageReceiver = ApplicationContainer.Instance.ResolveConcrete<IMessageReceiver>();
            IMessageDestination messageDestination = MessageTransceiver.MainDestination;
            ToggleCurtainMessage toggleCurtainMessage = new ToggleCurtainMessage();

            messageReceiver.SendMessage(messageDestination, toggleCurtainMessage);

            this.View.SetCurtainButtonState(curtainOn);
        }

        public override void ToggleHide()
        {
            throw new NotImplementedException();
        }

        public override void Undo()
        {
            throw new NotImplementedException();
        }

        public override void Redo()
        {
            throw new NotImplementedException();
        }

        public override void CaptureScreenshot()
        {
            // A manual capture; its success flag decides what the view's notification shows.
            bool result = ApplicationContainer.Instance.ResolveConcrete<IScreenshotManager>().CaptureScreenshot(LessonScreenshotType.Manual);
            this.view.ShowScreenCaptureNotification(result);
        }

        public override void SelectAnnotationView(AnnotationViews selectedView)
        {
            // Both branches switch the view and refresh the state; the first one also saves the
            // screen capture view's unsaved edits first.
            IAnnotationManager mgr = ApplicationContainer.Instance.ResolveConcrete<IAnnotationManager>();

            // If switching from the Screen Capture View to a different View
            if (mgr.CurrentView == AnnotationViews.ScreenCaptureView &&
                mgr.CurrentViewIsDirty)
            {
                IScreenshotManager screenshotManager = ApplicationContainer.Instance.ResolveConcrete<IScreenshotManager>();
                screenshotManager.CaptureScreenshot(screenshotManager.CurrentScreenshotType);
                mgr.ActiveAnnotationWindow.HandleViewSelected(selectedView);
                SetLessonZoneState();
            }
            else
            {
                mgr.ActiveAnnotationWindow.HandleViewSelected(selectedView);
                SetLessonZoneState();
            }
        }

        public override void NextScreenshot()
        {
            IScreenshotManager screenshotManager = ApplicationContainer.Instance.ResolveConcrete<IScreenshotManager>();

            // If we are already on the last screenshot, don't allow the screenshot selector to go any further
            if (screenshotManager.CurrentScreenshotOrder + 1 == screenshotManager.TotalScreenshots)
            {
                return;
            }

            // Unsaved annotations on the current screenshot are captured with its own type before
            // moving, so they are kept.
            if (ApplicationContainer.Instance.ResolveConcrete<IAnnotationManager>().CurrentViewIsDirty)
            {
                screenshotManager.CaptureScreenshot(screenshotManager.CurrentScreenshotType);
            }

            IMessageReceiver messageReceiver = ApplicationContainer.Instance.ResolveConcrete<IMessageReceiver>();
            IMessageDestination messageDestination = MessageTransceiver.MainDestination;
            // The busy indicator is turned on before the move and off after it. Both messages go
            // to the main destination.
            BusyMessage isBusyMessage = new BusyMessage();
            isBusyMessage.IsBusy = true;
            isBusyMessage.BusyText = DomainStrings.DesktopLessonZonePresenterScreenshotLoading;
            messageReceiver.SendMessage(messageDestination, isBusyMessage);

            // Wait for any images to finish opening
            System.Threading.Thread.Sleep(500);

            // The move happens while the busy indicator is shown.
            screenshotManager.NextScreenshot();

            messageReceiver = ApplicationContainer.Instance.ResolveConcrete<IMessageReceiver>();
            messageDestination = MessageTransceiver.MainDestination;
            isBusyMessage = new BusyMessage();
            isBusyMessage.IsBusy = false;
            isBusyMessage.BusyText = string.Empty;
            messageReceiver.SendMessage(messageDestination, isBusyMessage);
        }

        public override void PreviousScreenshot()
        {
            IScreenshotManager screenshotManager = ApplicationContainer.Instance.ResolveConcrete<IScreenshotManager>();

            // If we are already on the first screenshot, don't allow the screenshot selector to go any further
            if (screenshotManager.CurrentScreenshotOrder == 0)
            {
                return;
            }

            // Unsaved annotations are captured with the current screenshot's type before moving,
            // as in NextScreenshot.
            if (ApplicationContainer.Instance.ResolveConcrete<IAnnotationManager>().CurrentViewIsDirty)
            {
                screenshotManager.CaptureScreenshot(screenshotManager.CurrentScreenshotType);
            }

            IMessageReceiver messageReceiver = ApplicationContainer.Instance.ResolveConcrete<IMessageReceiver>();
            IMessageDestination messageDestination = MessageTransceiver.MainDestination;
            BusyMessage isBusyMessage = new BusyMessage();
            isBusyMessage.IsBusy = true;
            isBusyMessage.BusyText = DomainStrings.DesktopLessonZonePresenterScreenshotLoading;
            // Busy on before the move and off afterwards, matching NextScreenshot.
            messageReceiver.SendMessage(messageDestination, isBusyMessage);

            // Wait for any images to finish opening
            System.Threading.Thread.Sleep(500);

            screenshotManager.PreviousScreenshot();

            messageReceiver = ApplicationContainer.Instance.ResolveConcrete<IMessageReceiver>();
            messageDestination = MessageTransceiver.MainDestination;
            isBusyMessage = new BusyMessage();
            isBusyMessage.IsBusy = false;
            isBusyMessage.BusyText = string.Empty;
            messageReceiver.SendMessage(messageDestination, isBusyMessage);
        }

        public override void DisplayScreenSorter(bool isVisible)
        {
            /*The multi-user state is based off of the user ID.  If there are multiple users, we do
            not allow the Teacher to enter the thumbnail state.  If we are in this state with
            more than one user, and attempt to leave it, stall the process long enough to
            allow the device to send some user counts*/
            if (ApplicationContainer.Instance.ResolveConcrete<IMultiUserSession>().MultiUserMode == MultiUserMode.SingleUser ||
                (ApplicationContainer.Instance.ResolveConcrete<IMultiUserSession>().MultiUserMode != MultiUserMode.SingleUser && !isVisible))
            {
                //if trying to go into the screen sorter, or if device is in single user mode where sorter is
                //already locked, just set the UI & pilot this directly
                screenSorterOn = isVisible;
                IMessageReceiver messageReceiver = ApplicationContainer.Instance.ResolveConcrete<IMessageReceiver>();
                IMessageDestination messageDestination = MessageTransceiver.MainDestination;
                ToggleScreenSorterMessage toggleScreenSorterMessage = new ToggleScreenSorterMessage();
                // The message carries the new flag, so the receiver is told the target state
                // rather than asked to toggle.
                toggleScreenSorterMessage.IsVisible = screenSorterOn;
                messageReceiver.SendMessage(messageDestination, toggleScreenSorterMessage);
            }
            else
            {
                //if leaving the sorter and in multi-use mode, this may cause a deadlock due to backing put of the screen sorter
                //buttons pushing to leave the sorter before the device informs that multiuser is active.
                //Allow for a 20ms delay for this messange to go thru to avoid a deadlock
                System.Threading.Thread.Sleep(20);
            }

            // Runs in both branches, so the view always gets the current multi-user mode and
            // sorter flag.
            SetLessonZoneState();
        }

        public override void SetAnnotationTool(AnnotationTool annotationTool)
        {
            log.Debug("SetAnnotationTool called [" + annotationTool + "]");

            // The base call runs first; the view and annotation manager are then given CurrentTool
            // as the base leaves it.
            base.SetAnnotationTool(annotationTool);

            if (View != null)
            {
                View.SetCurrentAnnotationTool(CurrentTool);
            }

            if (DeviceMessenger != null)
            {
                // The annotation manager learns the tool choice for this device before the tool's
                // properties are pushed. That push also refreshes the state.
                ApplicationContainer.Instance.ResolveConcrete<IAnnotationManager>().HandleAnnotationToolSelected(DeviceMessenger.DeviceId, annotationTool);
                UpdateAnnotationManagerToolProperties();
            }
        }

        public override void SetColor(Lightwave.Core.ToolColor color)
        {
            base.SetColor(color);

            if (DeviceMessenger != null)
            {
                // A colour change reuses the tool's current size, so the pen is always set with
                // both values for CurrentTool's type.
                ApplicationContainer.Instance.ResolveConcrete<IAnnotationManager>().SetDrawingPen(CurrentTool.ToolType, color, CurrentTool.SizeProperty.CurrentSize, DeviceMessenger.DeviceId);
            }
        }

        public override void SetBrushSize(Lightwave.Core.Sizes size)
        {
            base.SetBrushSize(size);

            if (DeviceMessenger != null)
            {
                // A size change reuses the tool's current colour, the mirror of SetColor.
                ApplicationContainer.Instance.ResolveConcrete<IAnnotationManager>().SetDrawingPen(CurrentTool.ToolType, CurrentTool.ColorProperty.CurrentColor, size, DeviceMessenger.DeviceId);
            }
        }

        public override void SetShape(Lightwave.Core.Shapes shape)
        {
            base.SetShape(shape);

            if (DeviceMessenger != null)
            {
                // A shape goes to the annotation manager through HandleShapeSelected, not
                // SetDrawingPen.
                ApplicationContainer.Instance.ResolveConcrete<IAnnotationManager>().HandleShapeSelected(DeviceMessenger.DeviceId, shape);
            }
        }

        public override void SaveChanges(bool save)
        {
            throw new NotImplementedException();
        }

        public override void CancelSaveChanges()
        {
            throw new NotImplementedException();
        }

        public override void StartMultiUser()
        {
            throw new NotImplementedException();
        }

        public override void Dispose()
        {
            // Deactivate first removes the device message handlers. The constructor's
            // subscriptions are removed next, and the base is disposed last.
            this.Deactivate();

            IMessageRouter messageRouter = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
            messageRouter.RemoveHandler<ShuttingdownMessage>(HandleShuttingdownMessage);

            ApplicationContainer.Instance.ResolveConcrete<IAnnotationManager>().AnnotationStatusChanged -= HandleAnnotationStatusChanged;
            ApplicationContainer.Instance.ResolveConcrete<IScreenshotManager>().ScreenshotManagerStatusChanged -= HandleScreenshotManagerStatusChanged;

            base.Dispose();
        }

        public override void Deactivate()
        {
            base.Deactivate();

            IMessageRouter messageRouter = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
            messageRouter.RemoveHandler<ButtonClickDeviceMessage>(HandleButtonClickDeviceMessage);
            messageRouter.RemoveHandler<RequestLessonZoneStatusDeviceMessage>(HandleRequestLessonZoneStatusMessage);
            messageRouter.RemoveHandler<PageActiveDeviceMessage>(HandlePageChangedMessage);
        }

        private void SetLessonZoneState()
        {
            // A fresh state is built on every call from cached fields and live service reads, so
            // no partial state is kept between calls.
            LessonZoneViewState viewState = new LessonZoneViewState();

            // Clear, undo and redo are enabled only while annotations are visible, but hide needs
            // only annotations. For example, HasAnnotations true with AnnotationsVisible false
            // disables clear, enables hide and shows the closed eye.
            viewState.ClearButtonEnabled = currentAnnotationStatus.HasAnnotations && currentAnnotationStatus.AnnotationsVisible;
            viewState.CurrentScreenshotNumber = currentScreenshotManagerStatus.CurrentScreenshotNumber;
            // With no tool chosen, the view is told the select tool is current.
            viewState.CurrentToolType = CurrentTool == null ? AnnotationTool.SelectTool : CurrentTool.ToolType;
            viewState.CurtainOn = curtainOn;
            // The eraser, highlighter, line, marker and shape tools must each be present in Tools,
            // since they are read by type here.
            viewState.EraserSize = Tools[AnnotationTool.EraserTool].SizeProperty.CurrentSize;
            viewState.HideButtonEnabled = currentAnnotationStatus.HasAnnotations;
            viewState.ShowClosedEye = currentAnnotationStatus.HasAnnotations && !currentAnnotationStatus.AnnotationsVisible;
            viewState.HighlighterColor = Tools[AnnotationTool.HighlighterTool].ColorProperty.CurrentColor;
            viewState.HighlighterSize = Tools[AnnotationTool.HighlighterTool].SizeProperty.CurrentSize;
            viewState.LineColor = Tools[AnnotationTool.LineTool].ColorProperty.CurrentColor;
            viewState.LineSize = Tools[AnnotationTool.LineTool].SizeProperty.CurrentSize;
            // Multi-user mode and the selected view are read live from their services rather than
            // cached.
            viewState.MultiUserMode = ApplicationContainer.Instance.ResolveConcrete<IMultiUserSession>().MultiUserMode;
            viewState.ScreenshotCount = currentScreenshotManagerStatus.ScreenshotCount;
            viewState.PenColor = Tools[AnnotationTool.MarkerTool].ColorProperty.CurrentColor;
            viewState.PenSize = Tools[AnnotationTool.MarkerTool].SizeProperty.CurrentSize;
            viewState.RedoButtonEnabled = currentAnnotationStatus.RedoAvailable && currentAnnotationStatus.AnnotationsVisible;
            viewState.ScreenSorterOn = screenSorterOn;
            viewState.SelectedView = ApplicationContainer.Instance.ResolveConcrete<IAnnotationManager>().CurrentView;
            viewState.Shape = Tools[AnnotationTool.ShapeTool].ShapeProperty.CurrentShape;
            viewState.ShapeColor = Tools[AnnotationTool.ShapeTool].ColorProperty.CurrentColor;
            viewState.UndoButtonEnabled = currentAnnotationStatus.UndoAvailable && currentAnnotationStatus.AnnotationsVisible;

            if (View != null)
            {
                View.SetLessonZoneState(viewState);
            }
        }

        private void HandleButtonClickDeviceMessage(ButtonClickDeviceMessage buttonMsg)
        {
            // Buttons pressed on other devices are ignored.
            if (buttonMsg.DeviceId == DeviceMessenger.DeviceId)
            {
                // End class is checked before the switch. Its page has no case below, so nothing
                // else runs for that button.
                if (buttonMsg.PageId == PageId.LessonManageViewPage && buttonMsg.ButtonId == (ushort)LessonButtonId.LessonEndClass)
                {
                    this.HandleEndClassButtonMessage();
                }

                // The page decides what the button id means. The id is cast to that page's button
                // enum, mapped to a colour, size or shape, and passed to the same setters used for
                // direct calls, which apply it to CurrentTool's type.
                switch (buttonMsg.PageId)
                {
                    case PageId.LessonAnnotationColorsPage:
                        this.SetColor(PenColorProperty.GetColorFromButtonId((PenColorButtonId)buttonMsg.ButtonId));
                        break;
                    case PageId.LessonAnnotationWidthsPage:
                        this.SetBrushSize(PenSizeProperty.GetSizeFromButtonId((PenWidthButtonId)buttonMsg.ButtonId));
                        break;
                    case PageId.LessonAnnotationFontColorsPageHighlighter:
                        this.SetColor(HighlighterColorProperty.GetColorFromButtonId((HighlighterColorButtonId)buttonMsg.ButtonId));
                        break;
                    case PageId.LessonAnnotationFontWidthsPageHighlighter:
                        this.SetBrushSize(HighlighterSizeProperty.GetSizeFromButtonId((HighlighterWidthButtonId)buttonMsg.ButtonId));
                        break;
                    case PageId.LessonAnnotationFontColorsPageLine:
                        this.SetColor(LineColorProperty.GetColorFromButtonId((LineColorButtonId)buttonMsg.ButtonId));
                        break;
                    case PageId.LessonAnnotationFontWidthsPageLine:
                        this.SetBrushSize(LineSizeProperty.GetSizeFromButtonId((LineWidthButtonId)buttonMsg.ButtonId));
                        break;
                    case PageId.LessonAnnotationShapeColorsPage:
                        this.SetColor(ShapeColorProperty.GetColorFromButtonId((ShapeColorButtonId)buttonMsg.ButtonId));
                        break;
                    case PageId.LessonAnnotationShapesPage:
                        this.SetShape(ShapeProperty.GetShapeFromButtonId((ShapeButtonId)buttonMsg.ButtonId));
                        break;
                    case PageId.LessonAnnotationSizesPageEraser:
                        this.SetBrushSize(EraserSizeProperty.GetSizeFromButtonId((EraserWidthButtonId)buttonMsg.ButtonId));
                        break;
                    case PageId.LessonZonePage:
                        this.HandleLessonZoneButtonClickMessages(buttonMsg.ButtonId);
                        break;
                }
            }
        }

        private void HandleEndClassButtonMessage()
        {
            // Single-user mode is forced first, so the DisplayScreenSorter(false) below takes the
            // direct branch, sends the hide message and avoids the multi-user pause.
            ApplicationContainer.Instance.ResolveConcrete<IMultiUserSession>().MultiUserMode = MultiUserMode.SingleUser;
            this.SetAnnotationTool(AnnotationTool.SelectTool);

            this.DisplayScreenSorter(false);

            // The curtain is toggled only when it is on, so it always ends off.
            if (curtainOn)
            {
                this.ToggleCurtain();
            }

            // The counts are zeroed after the refreshes above, so the view shows them on the next
            // SetLessonZoneState.
            currentScreenshotManagerStatus.ScreenshotCount = 0;
            currentScreenshotManagerStatus.CurrentScreenshotNumber = 0;
        }

        private void HandleShuttingdownMessage(ShuttingdownMessage message)
        {
            // On shutdown, single-user mode is forced and the view is refreshed to match.
            ApplicationContainer.Instance.ResolveConcrete<IMultiUserSession>().MultiUserMode = MultiUserMode.SingleUser;
            this.SetLessonZoneState();
        }

        private void HandleRequestLessonZoneStatusMessage(RequestLessonZoneStatusDeviceMessage requestMsg)
        {
            if (requestMsg.DeviceId == DeviceMessenger.DeviceId)
            {
                // When this device asks for status, both statuses are read fresh instead of
                // relying on earlier events, and then the state is pushed.
                ApplicationContainer.Instance.ResolveConcrete<IAnnotationManager>().GetStatus(currentAnnotationStatus);
                currentScreenshotManagerStatus = ApplicationContainer.Instance.ResolveConcrete<IScreenshotManager>().GetStatus();

                this.SetLessonZoneState();
            }
        }

        private void HandleLessonZoneButtonClickMessages(ushort buttonId)
        {
            // Every logged case below reads CurrentTeachingSession.Id from this controller for the
            // usage record.
            ISrsSessionController srsMessaging = ApplicationContainer.Instance.ResolveConcrete<ISrsSessionController>();

            switch ((LessonButtonId)buttonId)
            {
                case LessonButtonId.LessonCurtain:
                    this.ToggleCurtain();
                    // Logged after the toggle, so the value is the new state: a curtain that has
                    // just turned on logs "ON".
                    usageLog.Add(usageRepository.Create("SESSIONID", srsMessaging.CurrentTeachingSession.Id.ToString(), "LESSON_VIEWCURTAIN", !curtainOn ? "OFF" : "ON"));
                    break;
                case LessonButtonId.LessonDesktop:
                    this.SelectAnnotationView(AnnotationViews.DesktopView);
                    // View switches log the current time as their value.
                    usageLog.Add(usageRepository.Create("SESSIONID", srsMessaging.CurrentTeachingSession.Id.ToString(), "LESSON_VIEWDESKTOP", DateTime.Now.ToString()));
                    break;
                case LessonButtonId.LessonScreenshot:
                    this.SelectAnnotationView(AnnotationViews.ScreenCaptureView);
                    usageLog.Add(usageRepository.Create("SESSIONID", srsMessaging.CurrentTeachingSession.Id.ToString(), "LESSON_VIEWSCREENSHOT", DateTime.Now.ToString()));
                    break;
                case LessonButtonId.LessonWhiteboard:
                    this.SelectAnnotationView(AnnotationViews.WhiteboardView);
                    usageLog.Add(usageRepository.Create("SESSIONID", srsMessaging.CurrentTeachingSession.Id.ToString(), "LESSON_VIEWWHITEBOARD", DateTime.Now.ToString()));
                    break;
                case LessonButtonId.LessonSorter:
                    this.DisplayScreenSorter(!screenSorterOn);
                    // Logged after the call from the flag as it then stands. For example, in
                    // multi-user mode with the sorter off, a press goes to the non-acting branch,
                    // the flag stays false, and "OFF" is logged.
                    usageLog.Add(usageRepository.Create("SESSIONID", srsMessaging.CurrentTeachingSession.Id.ToString(), "LESSON_VIEWSCREENSORTER", !screenSorterOn ? "OFF" : "ON"));
                    break;
                case LessonButtonId.LessonNextScreenshot:
                    // Screenshot navigation is not written to the usage log.
                    this.NextScreenshot();
                    break;
                case LessonButtonId.LessonPreviousScreenshot:
                    this.PreviousScreenshot();
                    break;
                default:
                    // A tool button picks the tool it stands for.
                    foreach (AnnotationToolBase tool in Tools.Values)
                    {
                        // The first tool whose button id matches wins; if none matches, the button
                        // does nothing.
                        if (tool.ButtonId == buttonId)
                        {
                            this.SetAnnotationTool(tool.ToolType);
                            break;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Receives the active page in the device from a PageActiveDeviceMessage.
        /// From there it sets or resets a temporary annotation tool depending on the active page.
        /// </summary>
        /// <param name="message">The active page message received from the device</param>
        private void HandlePageChangedMessage(PageActiveDeviceMessage message)
        {
            // Unlike the other device handlers, this one checks for a missing device messenger
            // before comparing ids.
            if (DeviceMessenger != null && message.DeviceId == DeviceMessenger.DeviceId)
            {
                switch (message.PageId)
                {
                    case PageId.AttendanceAnywhereStatsPage:
                    case PageId.AttendanceAnywhereQuestionScreenPage:
                    case PageId.AttendanceAnywhereQuestionStatsPage:
                    case PageId.StudentQuizAnswer:
                    case PageId.StudentOversizedTestPage:
                    case PageId.StudentTestPage:
                    case PageId.AttendanceAnywhereQuestionScreenQuickPollPage:
                    case PageId.AttendanceAnywhereQuestionStatsQuickPollPage:
                    case PageId.StudentQuickPollAnswerPage:
                        // Question, quiz, test and poll pages reset any temporary tool, while
                        // results and leaderboard pages temporarily switch to the select tool. All
                        // other pages leave the tool as it is.
                        this.ResetTemporaryAnnotationTool();
                        break;
                    case PageId.AttendanceAnywhereQuestionScreenResultsPage:
                    case PageId.StudentQuizLeaderboardPage:
                        this.SetTemporaryAnnotationTool(AnnotationTool.SelectTool);
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
