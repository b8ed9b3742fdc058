namespace Lightwave.Core
{
    /// <summary>
    /// Specifies annotation tools
    /// </summary>
    public enum AnnotationTool
    {
        /// <summary>
        /// No tool
        /// </summary>
        None = 0,

        /// <summary>
        /// Pointer tool
        /// </summary>
        Pointer = 1,

        /// <summary>
        /// Pen tool
        /// </summary>
        Pen = 2,

        /// <summary>
        /// Highlighter tool
        /// </summary>
        Highlighter = 3,

        /// <summary>
        /// Line tool
        /// </summary>
        Line = 4,

        /// <summary>
        /// Shape tool
        /// </summary>
        Shape = 5,

        /// <summary>
        /// Eraser tool
        /// </summary>
        Eraser = 6,
        /// <summary>
        /// Marker tool: a tool of its own, not the pen; the annotation replay skips its commands
        /// </summary>
        Marker = 7,
        // Names used by the desktop annotation code.
        SelectTool = Pointer,
        Marqee = Pointer,
        MarkerTool = Pen,
        Sketch = Pen,
        HorizontalPen = Pen,
        HighlighterTool = Highlighter,
        LineTool = Line,
        Shapes = Shape,
        ShapeTool = Shape,
        EraserTool = Eraser
    }
}
