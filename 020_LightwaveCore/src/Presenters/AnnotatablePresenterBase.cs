/*
 * Base presenter for annotatable views. When constructed, it builds a pointer, pen, highlighter,
 * shape, line and eraser tool keyed by AnnotationTool, and it tracks which tool is current. Color,
 * brush size and shape calls act on those tool objects. Changing the current tool is copied to an
 * IAnnotationToolManager singleton when the application container maps one. Subclasses supply the
 * page id and tool ids used during construction, and they implement clearing, undo and redo.
 */
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Services.ServiceModel;
using garviNo.Device;
using static garviNo.Device.ControlMap;
using Lightwave.Core.AnnotationTools;
using Lightwave.Core.Views;

namespace Lightwave.Core.Presenters
{
    public abstract class AnnotatablePresenterBase : PresenterBase
    {
        private AnnotationToolBase currentTool;

        /// <summary>
        /// InitTools reads this during the base constructor, so an override runs before the
        /// subclass constructor body and must not depend on fields set there.
        /// </summary>
        public abstract PageId AnnotationPageId { get; }

        #region --- Constructor ---

        protected AnnotatablePresenterBase(IAnnotatableView view, IDeviceTransceiver deviceMessenger) : base(deviceMessenger)
        {
            AnnotatableView = view;

            CurrentBackgroundColor = ToolColor.None;

            Tools = new AnnotationToolDictionary(new AnnotationToolEqualityComparer());

            // Must follow the creation of Tools, which it fills before any subclass constructor
            // code runs.
            InitTools();
        }
        #endregion

        #region --- Properties ---

        protected IAnnotatableView AnnotatableView { get; set; }

        public ToolColor CurrentBackgroundColor  { get; set; }

        public AnnotationToolBase CurrentTool
        {
            get
            {
                return currentTool;
            }
            set
            {
                currentTool = value;
                // The manager's CurrentTool is updated only when IAnnotationToolManager is mapped
                // as a singleton. Otherwise the choice stays local to this presenter.
                if(ApplicationContainer.Instance.IsSingletonMapped<IAnnotationToolManager>())
                {
                    ApplicationContainer.Instance.ResolveConcrete<IAnnotationToolManager>().CurrentTool = currentTool;
                }
            }
        }

        public AnnotationToolDictionary Tools { get; set; }

        /// <summary>
        /// False here. Subclasses override it to report that a background color applies.
        /// </summary>
        public virtual bool AllowBackgroundColor
        {
            get
            {
                return false;
            }
        }
        #endregion

        #region --- Methods ---

        public virtual void Init()
        {
            // An already chosen tool is kept, so calling Init again preserves the selection. Only
            // when no tool is set does it fall back to the pointer.
            if (CurrentTool == null)
            {
               SetAnnotationTool(AnnotationTool.Pointer);
            }
        }

        public virtual void SetAnnotationTool(AnnotationTool annotationTool)
        {
            // A key missing from Tools sets the current tool to null instead of keeping the
            // previous one, and the setter passes that null on as well.
            if (Tools.ContainsKey(annotationTool))
            {
                CurrentTool = Tools[annotationTool];
            }
            else
            {
                CurrentTool = null;
            }
        }

        public void SetCurrentAnnotationTool(AnnotationToolBase toolBase)
        {
            CurrentTool = toolBase;
        }

        public virtual void SetColor(ToolColor color)
        {
            // Does nothing when no tool is current or when the tool's
            // ColorProperty.AllowColorSelection is false.
            if(CurrentTool != null && CurrentTool.ColorProperty.AllowColorSelection)
            {
                CurrentTool.ColorProperty.CurrentColor = color;
            }
        }

        /// <summary>
        /// Stores the color without consulting AllowBackgroundColor.
        /// </summary>
        public virtual void SetBackgroundColor(ToolColor bkgndColor)
        {
            CurrentBackgroundColor = bkgndColor;
        }

        public virtual void SetBrushSize(Sizes size)
        {
            if (CurrentTool != null)
            {
                // Either the plain or the round brush-size flag is enough for the new size to be
                // accepted.
                if (CurrentTool.SizeProperty.AllowBrushSizeSelection || CurrentTool.SizeProperty.AllowRoundBrushSizeSelection)
                {
                    CurrentTool.SizeProperty.CurrentSize = size;
                }
            }
        }

        public virtual void SetShape(Shapes shape)
        {
            // Targets the shape tool in Tools whatever tool is current. A shape chosen while the
            // pen is active applies once the shape tool is selected.
            if (Tools.ContainsKey(AnnotationTool.Shape))
            {
                Tools[AnnotationTool.Shape].ShapeProperty.CurrentShape = shape;
            }
        }

        /// <summary>
        /// Every tool gets the same page id and device messenger, plus its own id from
        /// GetAnnotationToolId.
        /// </summary>
        private void InitTools()
        {
            PageId pageId = AnnotationPageId;

            Tools[AnnotationTool.Pointer] = new PointerTool(pageId, GetAnnotationToolId(AnnotationTool.Pointer), DeviceMessenger);
            Tools[AnnotationTool.Pen] = new PenTool(pageId, GetAnnotationToolId(AnnotationTool.Pen), DeviceMessenger);
            Tools[AnnotationTool.Highlighter] = new HighlighterTool(pageId, GetAnnotationToolId(AnnotationTool.Highlighter), DeviceMessenger);
            Tools[AnnotationTool.Shape] = new ShapeTool(pageId, GetAnnotationToolId(AnnotationTool.Shape), DeviceMessenger);
            Tools[AnnotationTool.Line] = new LineTool(pageId, GetAnnotationToolId(AnnotationTool.Line), DeviceMessenger); 
            Tools[AnnotationTool.Eraser] = new EraserTool(pageId, GetAnnotationToolId(AnnotationTool.Eraser), DeviceMessenger); 
        }

        public abstract void ClearAll();

        /// <summary>
        /// Called once per tool during construction, so an override must work before the subclass
        /// constructor has run.
        /// </summary>
        public abstract ushort GetAnnotationToolId(AnnotationTool tool);

        public abstract void Undo();

        public abstract void Redo();

        #endregion
    }
}
