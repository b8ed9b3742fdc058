namespace Lightwave.Core
{
    /// <summary>
    /// Specifies types of annotation views
    /// </summary>
    public enum AnnotationViews
    {
        /// <summary>
        /// Annotating a desktop
        /// </summary>
        Desktop = 1,

        /// <summary>
        /// Annotating a whiteboard
        /// </summary>
        Whiteboard = 2,

        /// <summary>
        /// Annotate a screenshot
        /// </summary>
        Screenshot = 3,
        // Names used by the desktop annotation code.
        DesktopView = Desktop,
        Main = Desktop,
        DrawingSurface = Desktop,
        WhiteboardView = Whiteboard,
        White = Whiteboard,
        ScreenCaptureView = Screenshot
    }
}
