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
        Screenshot = 3
    }
}
