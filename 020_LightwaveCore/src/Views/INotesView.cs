/*
 * Extends the annotatable view with numbered notes that can be added, deleted, displayed and
 * reset, along with navigation buttons, per-tool button state and the background color.
 */
using System;

namespace Lightwave.Core.Views
{
    public interface INotesView : IAnnotatableView
    {
        /// <summary>
        /// The answer comes back through completionAction, not a return value, so any work that
        /// depends on it must go inside the callback.
        /// </summary>
        void ConfirmAction(string actionQueryMessage, Action<bool> completionAction);
        void DisplayNoteNumber(int nCurrNoteNumber);
        void DoAddNote(int nNewNoteNumber);
        void DoDeleteNote(int nNoteNumber);
        void DoDisplayNote(int nNoteNumber);
        void DoReset();
        void SetAddNoteButtonEnabled(bool bEnabled);

        void SetAnnotationToolEnabled(AnnotationTool tool, bool bEnabled);
        void SetAnnotationToolButtonState(AnnotationTool tool, bool bSelected);
        void SetBkgndColor(ToolColor color);
        void SetNextNoteButtonEnabled(bool bEnabled);
        void SetPrevNoteButtonEnabled(bool bEnabled);
    }
}
