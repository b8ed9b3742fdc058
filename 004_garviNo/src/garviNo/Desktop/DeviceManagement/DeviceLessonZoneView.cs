/*
 * Serves as the lesson view for a teacher device: instead of drawing anything, it turns presenter
 * calls into messages sent over the device's transceiver. Only two calls produce traffic, the full
 * state message and the capture status; every other view call returns without effect.
 */
namespace garviNo.Desktop.DeviceManagement
{
    using garviNo.Device;
    using garviNo.Device.DeviceMessages;
    using Lightwave.Core;
    using Lightwave.Core.AnnotationTools;
    using Lightwave.Core.Views;

    /// <summary>
    /// The lesson page of the connected teacher device: the whole lesson state and the outcome of a
    /// screen capture are sent to the device; the single button and tool states travel in the state.
    /// </summary>
    public class DeviceLessonZoneView : ILessonZoneView
    {
        /// <summary>
        /// The transceiver every message goes to. The view keeps no state of its own, so each
        /// message is built fresh from its argument.
        /// </summary>
        private readonly IDeviceTransceiver device;

        public DeviceLessonZoneView(IDeviceTransceiver device)
        {
            this.device = device;
        }

        public void SetLessonZoneState(LessonZoneViewState state)
        {
            // Each enum value is narrowed to one byte by an unchecked cast, so values must stay
            // within 0 to 255; a value of 300 would arrive as 44. The flags and screenshot numbers
            // are copied unchanged.
            device.SendMessage(new InitialLessonZoneStateDeviceMessage
            {
                SelectedView = (byte)state.SelectedView,
                MultiUserMode = (byte)state.MultiUserMode,
                CurrentTool = (byte)state.CurrentToolType,
                PenColor = (byte)state.PenColor,
                PenSize = (byte)state.PenSize,
                HighlighterColor = (byte)state.HighlighterColor,
                HighlighterSize = (byte)state.HighlighterSize,
                Shape = (byte)state.Shape,
                ShapeColor = (byte)state.ShapeColor,
                LineColor = (byte)state.LineColor,
                LineSize = (byte)state.LineSize,
                EraserSize = (byte)state.EraserSize,
                CurtainOn = state.CurtainOn,
                ClearButtonEnabled = state.ClearButtonEnabled,
                HideButtonEnabled = state.HideButtonEnabled,
                ShowClosedEye = state.ShowClosedEye,
                UndoButtonEnabled = state.UndoButtonEnabled,
                RedoButtonEnabled = state.RedoButtonEnabled,
                ScreenSorterOn = state.ScreenSorterOn,
                NumberOfScreenshots = state.ScreenshotCount,
                CurrentScreenshot = state.CurrentScreenshotNumber,
            });
        }

        public void ShowScreenCaptureNotification(bool successful)
        {
            // Reports whether the capture worked; the outcome is the message's only content.
            device.SendMessage(new CaptureScreenshotStatusDeviceMessage { Success = successful });
        }

        /// <summary>
        /// The calls from here on accept their arguments and send nothing. A presenter can drive
        /// this view like any other, while the device hears only through the two messages above.
        /// </summary>
        public void SetHideButtonEnabled(bool enabled)
        {
        }

        public void DisplayScreenshotControls(bool display)
        {
        }

        public void SetCurtainButtonState(bool on)
        {
        }

        public void SetScreenSorterButtonState(bool on)
        {
        }

        public void SetScreenshotInfo(int screenshotNum, int screenshotCount)
        {
        }

        public void SetPreviousScreenshotButtonEnabled(bool enabled)
        {
        }

        public void SetNextScreenshotButtonEnabled(bool enabled)
        {
        }

        public void ShowNoScreenshotsScreen()
        {
        }

        public void ShowSaveChangesPrompt()
        {
        }

        public void SelectView(AnnotationViews view)
        {
        }

        public void UnselectAnnotationTool(AnnotationToolBase annotationTool)
        {
        }

        public void DisplayAlertWindow(string title, string message, string buttonText)
        {
        }

        public void SetCurrentColor(ToolColor penColor)
        {
        }

        public void SetCurrentBrush(Sizes width)
        {
        }

        public void SetCurrentRoundBrush(Sizes width)
        {
        }

        public void SetCurrentAnnotationTool(AnnotationToolBase annotationTool)
        {
        }

        public void SetCurrentShape(Shapes shape)
        {
        }

        public void DisplayColorProperty(bool display)
        {
        }

        public void DisplayShapeProperty(bool display)
        {
        }

        public void DisplayBrushProperty(bool display)
        {
        }

        public void DisplayRoundBrushProperty(bool display)
        {
        }

        public void LogMessage(string message)
        {
        }

        public void SetClearButtonEnabled(bool enabled)
        {
        }

        public void SetUndoButtonEnabled(bool enabled)
        {
        }

        public void SetRedoButtonEnabled(bool enabled)
        {
        }
    }
}
