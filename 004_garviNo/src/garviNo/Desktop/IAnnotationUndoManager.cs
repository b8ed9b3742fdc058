/*
 * Declares undo support. Items are pushed with AddToUndoStack, and Undo and Redo take no arguments
 * and return nothing, so implementers keep the stack state themselves.
 */
namespace garviNo.Desktop
{
    using System.Diagnostics.CodeAnalysis;
    using Annotation;

    public interface IAnnotationUndoManager
    {
        void AddToUndoStack(UndoItem undoItem);

        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "Makes more sense in WPF to use a method.")]
        void Undo();

        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "Makes more sense in WPF to use a method.")]
        void Redo();
    }
}
