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
        // Names used by the desktop annotation code.
        SelectTool = Pointer,
        Marqee = Pointer,
        Marker = Pen,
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
