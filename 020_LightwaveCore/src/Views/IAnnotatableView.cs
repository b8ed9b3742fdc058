/*
 * Lists what a presenter can set on a view that is drawn on: the current color, brush, round
 * brush, shape and tool, which property panels are shown, whether clear, undo and redo are
 * enabled, and log messages.
 */
using Lightwave.Core.AnnotationTools;

namespace Lightwave.Core.Views
{
    public interface IAnnotatableView
    {
        void SetCurrentColor(ToolColor penColor);
        void SetCurrentBrush(Sizes width);
        void SetCurrentRoundBrush(Sizes width);
        void SetCurrentAnnotationTool(AnnotationToolBase annotationTool);
        void SetCurrentShape(Shapes shape);
        void DisplayColorProperty(bool display);
        void DisplayShapeProperty(bool display);
        void DisplayBrushProperty(bool display);
        void DisplayRoundBrushProperty(bool display);
        void LogMessage(string message);
        void SetClearButtonEnabled(bool enabled);
        void SetUndoButtonEnabled(bool enabled);
        void SetRedoButtonEnabled(bool enabled);
    }
}
