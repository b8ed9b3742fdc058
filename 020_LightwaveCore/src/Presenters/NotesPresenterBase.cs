/*
 * Abstract base for notes presenters built on the annotatable presenter: the notes view lives in
 * the base's AnnotatableView, annotation traffic uses the notes sending page, and each annotation
 * tool maps to a button id through a static table. Subclasses supply the note actions, such as
 * posting, creating, deleting, paging and resetting notes, and handling incoming sketch data and
 * style changes.
 */
using System.Collections.Generic;
using garviNo.Device;
using static garviNo.Device.ControlMap;
using garviNo.Device.DeviceMessages;
using Lightwave.Core.Views;

namespace Lightwave.Core.Presenters
{
    /// <summary>
    /// Base presenter for all NotesPresenters throughout the infrastructure
    /// </summary>
    public abstract class NotesPresenterBase : AnnotatablePresenterBase
    {
        /// <summary>
        /// A bitwise AND with 0xffe0 keeps the upper eleven bits of a ushort and zeroes the low
        /// five.
        /// </summary>
        protected const ushort kExtendedPenColorBitMask = 0xffe0;

        /// <summary>
        /// Initializes a new instance of the <see cref="NotesPresenterBase"/> class.
        /// </summary>
        /// <param name="view">A representation of the view for this presenter to adjust</param>
        /// <param name="deviceMessenger">needed for communications with devices (student devices)</param>
        protected NotesPresenterBase(INotesView view, IDeviceTransceiver deviceMessenger)
            : base(view, deviceMessenger)
        {
        }

        /// <summary>
        /// The getter is a hard cast, so it throws InvalidCastException if AnnotatableView holds a
        /// view that is not an INotesView; the setter writes the shared base field, so both
        /// properties always refer to one object.
        /// </summary>
        public INotesView View
        {
            get { return (INotesView)AnnotatableView; }
            set { AnnotatableView = value; }
        }

        /// <summary>
        /// Pointer takes its id from the lesson button set, while the other five tools use notes
        /// button ids.
        /// </summary>
        private static readonly Dictionary<AnnotationTool, ushort> _kToolButtonIdMap = new Dictionary<AnnotationTool, ushort>
											{
												{AnnotationTool.Pointer, (ushort)LessonButtonId.AnnotationPointerOn},
												{AnnotationTool.Pen, (ushort)NotesButtonId.FreehandPen},
												{AnnotationTool.Highlighter, (ushort)NotesButtonId.Highlighter},
												{AnnotationTool.Line, (ushort)NotesButtonId.Line},
												{AnnotationTool.Shape, (ushort)NotesButtonId.Shape},
												{AnnotationTool.Eraser, (ushort)NotesButtonId.Eraser}
											};

        public override PageId AnnotationPageId
        {
            get { return PageId.SendingAnnotationNotes; }
        }

        public abstract void SketchData(SketchDataDeviceMessage data);

        public abstract void NotesStyleChanged(NotesButtonId notesStyle);

        public abstract void PostNote();

        public abstract void NewNote();

        public abstract void DeleteNote();

        public abstract void NextNote();

        public abstract void PreviousNote();

        public abstract void Reset();

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for any tool not in the table, such
        /// as AnnotationTool.None.
        /// </summary>
        public override ushort GetAnnotationToolId(AnnotationTool tool)
        {
            return _kToolButtonIdMap[tool];
        }

        public override void Dispose()
        {
            // The view is cleared only after the base dispose has run, so the base can still reach
            // it through AnnotatableView.
            base.Dispose();
            View = null;
        }
    } // end class
} // end namespace
