/*
 * Adds lesson zone controls to the annotatable view: hide, curtain, screen sorter, screenshot
 * paging, capture notices, a save prompt and alerts. A presenter can drive the view through the
 * single setters or send one filled LessonZoneViewState to SetLessonZoneState, which restores
 * every control in a single call.
 */
using Lightwave.Core.AnnotationTools;

namespace Lightwave.Core.Views
{
    /// <summary>
    /// This is a struct, so SetLessonZoneState gets a copy, and fields changed afterwards do not
    /// reach the view until it is sent again.
    /// </summary>
    public struct LessonZoneViewState
    {
        public AnnotationViews SelectedView;
        public bool HideButtonEnabled;
        public bool CurtainOn;
        public bool ScreenSorterOn;
        public int ScreenshotCount;
        public int CurrentScreenshotNumber;
        public bool UndoButtonEnabled;
        public bool RedoButtonEnabled;
        public bool ClearButtonEnabled;
        public AnnotationTool CurrentToolType;
        /// <summary>
        /// Color and size are held per tool kind rather than once, so each tool keeps its own
        /// setting in the snapshot.
        /// </summary>
        public ToolColor PenColor;
        public ToolColor HighlighterColor;
        public ToolColor LineColor;
        public ToolColor ShapeColor;
        public Shapes Shape;
        public Sizes LineSize;
        public Sizes PenSize;
        public Sizes HighlighterSize;
        public Sizes EraserSize;
        public MultiUserMode MultiUserMode;
        public bool ShowClosedEye;
    }

    public interface ILessonZoneView : IAnnotatableView
    {
        void SetHideButtonEnabled(bool enabled);
        void DisplayScreenshotControls(bool display);
        void SetCurtainButtonState(bool on);
        void SetScreenSorterButtonState(bool on);
        void ShowScreenCaptureNotification(bool successful);
        void SetScreenshotInfo(int screenshotNum, int screenshotCount);
        void SetPreviousScreenshotButtonEnabled(bool enabled);
        void SetNextScreenshotButtonEnabled(bool enabled);
        void ShowNoScreenshotsScreen();
        void ShowSaveChangesPrompt();
        
        void SelectView(AnnotationViews view);
        void UnselectAnnotationTool(AnnotationToolBase annotationTool);
        void SetLessonZoneState(LessonZoneViewState state);
        void DisplayAlertWindow(string title, string message, string buttonText);
    }
}
