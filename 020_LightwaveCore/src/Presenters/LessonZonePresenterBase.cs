using System.Collections.Generic;
using garviNo.Device;
using static garviNo.Device.ControlMap;
using Lightwave.Core.Views;

namespace Lightwave.Core.Presenters
{
    public abstract class LessonZonePresenterBase : AnnotatablePresenterBase
    {
        public abstract void ToggleCurtain();

        public abstract void ToggleHide();

        public abstract void CaptureScreenshot();

        public abstract void SelectAnnotationView(AnnotationViews selectedView);

        public abstract void NextScreenshot();

        public abstract void PreviousScreenshot();

        public abstract void DisplayScreenSorter(bool isVisible);

        public abstract void SaveChanges(bool save);

        public abstract void CancelSaveChanges();

        public abstract void StartMultiUser();

        /// <summary>
        /// Does nothing: a caller touches the presenter this way so that the presenter manager has
        /// created it, as Entity.DummyAccess does for lazily loaded values.
        /// </summary>
        public void DummyAccess()
        {
        }

        public override PageId AnnotationPageId
        {
            get { return PageId.SendingAnnotationLessonZone; }
        }

        /// <summary>
        /// Maps each annotation tool to its lesson zone button id. A tool not listed, such as None,
        /// makes the lookup throw KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<AnnotationTool, ushort> _kToolButtonIdMap = new Dictionary<AnnotationTool, ushort>
											{
												{AnnotationTool.Pointer, (ushort)LessonButtonId.AnnotationPointerOn},
												{AnnotationTool.Pen, (ushort)LessonButtonId.FreehandPenOn},
												{AnnotationTool.Highlighter, (ushort)LessonButtonId.HighlighterOn},
												{AnnotationTool.Line, (ushort)LessonButtonId.LineDrawingOn},
												{AnnotationTool.Shape, (ushort)LessonButtonId.ShapesOn},
												{AnnotationTool.Eraser, (ushort)LessonButtonId.EraserModeOn}
											};

        /// <summary>
        /// These fields are static, so every lesson zone presenter shares one saved tool and one
        /// temporary flag.
        /// </summary>
        private static AnnotationTool temporaryAnnotationTool = AnnotationTool.None;
        private static bool isCurrentAnnotationToolTemporary;

        protected LessonZonePresenterBase(ILessonZoneView view, IDeviceTransceiver deviceMessenger)
            : base(view, deviceMessenger)
        {
        }

        protected ILessonZoneView LessonZoneView
        {
            get { return (ILessonZoneView) AnnotatableView; }
            set { AnnotatableView = value; }
        }

        public override ushort GetAnnotationToolId(AnnotationTool tool)
        {
            return _kToolButtonIdMap[tool];
        }

        /// <summary>
        /// Sets the annotation tool temporarily, remembering the original annotation tool.
        /// </summary>
        /// <param name="annotationTool">Tool to set</param>
        /// <returns>True if the tool was set, false otherwise.</returns>
        public virtual bool SetTemporaryAnnotationTool(AnnotationTool annotationTool)
        {
            var result = false;

            // Nested temporary switches are refused. The first saved tool is kept until a reset,
            // and a presenter with no current tool cannot switch.
            if (CurrentTool != null && !isCurrentAnnotationToolTemporary)
            {
                // The saved tool is captured before switching, so the reset can restore it.
                temporaryAnnotationTool = CurrentTool.ToolType;

                SetAnnotationTool(annotationTool);
                isCurrentAnnotationToolTemporary = true;
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Resets the temporary annotation tool, returning it to its original state.  
        /// If the current tool is not temporary, then it won't change.
        /// </summary>
        public virtual void ResetTemporaryAnnotationTool()
        {
            if (CurrentTool != null && isCurrentAnnotationToolTemporary)
            {
                // Restores the saved tool, then clears the saved state, so a second reset does
                // nothing.
                SetAnnotationTool(temporaryAnnotationTool);
                temporaryAnnotationTool = AnnotationTool.None;
                isCurrentAnnotationToolTemporary = false;
            }
        }
    } // end class
} // end namespace
