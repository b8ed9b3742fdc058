/*
 * Keeps same-sized bitmaps for annotation ink, highlighter ink and transient ghost strokes, and
 * flattens them into one composite bitmap together with an optional background image and a list of
 * graphical entities. Pointer input reaches the surfaces through Draw. A drawable paints into the
 * layers and widens a shared dirty rectangle, which Update then recomposites. LoadAnnotations
 * replays recorded commands through the same Draw path inside a bulk edit, using a temporary
 * device and drawable for each recorded device id. Size must be set first, since it creates the
 * bitmaps that every other method reads.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using Lightwave.Core;
using Lightwave.Core.AnnotationTools;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Utility;

namespace garviNo.Desktop.Annotation
{
    /// <summary>
    /// Owns its layer bitmaps and the composite Graphics, which Dispose releases; the background
    /// bitmap and the entities are not disposed by this class.
    /// </summary>
    public class DrawingCanvas : IDrawingCanvas, IDisposable
    {
        /// <summary>
        /// Selects which width table GetWidth and InternalLoadAnnotations use when
        /// UseAutomaticWidths is on.
        /// </summary>
        public enum AnnotationsSource {
            Unknown,
            StudentAppConstructedResponse
        }

		/// <summary>
		/// All four layer bitmaps share Size and the 32-bit premultiplied format, and InitSurfaces
		/// replaces them together.
		/// </summary>
		protected Bitmap annotationSurface;
		protected Bitmap highlighterSurface;
		protected Bitmap ghostSurface;
		protected Bitmap compositeSurface;

		/// <summary>
		/// Bound to compositeSurface and reused across Update calls, so the clip and compositing
		/// settings from the last Update remain set on it.
		/// </summary>
		protected Graphics compositeGraphics;

		protected Bitmap backgroundImage;

        public AnnotationsSource AnnotationSource { get; set; }

		/// <summary>
		/// Bounds of the highlighter ink drawn so far, where (-1,-1,0,0) means none. IntersectsWith
		/// would need the other rectangle to start left of -1, so with the sentinel Update always
		/// skips the highlighter layer.
		/// </summary>
		protected Rectangle highlightsPresentRect = new Rectangle(-1, -1, 0, 0);

		/// <summary>
		/// Shared scratch rectangle: Draw zeroes it, the drawable widens it by ref to the area it
		/// touched, and Update(bool,bool) and UpdateHighlightsRect read that last value.
		/// </summary>
		protected Rectangle dirtyRect = new Rectangle(0,0,0,0);
		protected bool drewGhosts = false;

        public bool ApplySplineSmoothing { get; set; }

        public virtual IAnnotationUndoManager UndoManager { get; set; }

		/// <summary>
		/// Drawing order: Update paints entities first to last, so the last one ends up on top, and
		/// the hit tests walk the list backwards.
		/// </summary>
		protected IList<GraphicalEntity> entities = new List<GraphicalEntity>();

        /// <summary>
        /// Widths GetWidth returns when UseAutomaticWidths is on. InternalLoadAnnotations
        /// overwrites them from Size.Width, and the new values stay for later calls.
        /// </summary>
        private float smallPenWidth = 3;
        private float mediumPenWidth = 5;
        private float largePenWidth = 7;
        private float eraserWidth = 15;
        private float smallEraserWidth = 11;
        private float mediumEraserWidth = 31;
        private float largeEraserWidth = 60;

        /// <summary>
        /// Resolved once from the application container, when the type is first used.
        /// </summary>
        private static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(DrawingCanvas));

        /// <summary>
        /// Defaults: colors are swapped on the Mac, pen strokes are spline smoothed, and the
        /// Unknown source makes GetWidth use the single eraser width.
        /// </summary>
        public DrawingCanvas() {
            ShouldSwapRedAndBlue = true;
            ApplySplineSmoothing = true;
            AnnotationSource = AnnotationsSource.Unknown;
        }

        /// <summary>
        /// Read only by CreatePen; shape brushes do not consult it.
        /// </summary>
        public bool ShouldSwapRedAndBlue { get; set; }

        /// <summary>
        /// Creates the final image of the annotation surfaces.  It creates a copy
        /// of the composite surface so consecutive calls will always return the correct
        /// image
        /// </summary>
        /// <returns>The final image</returns>
        public Bitmap CreateFinalImage()
        {
			// Recomposites the whole surface first, so layer changes made during a bulk edit, or
			// outside any dirty rectangle, reach the image.
			UpdateAll();
            return (Bitmap)compositeSurface.Clone();
        }

        public Bitmap GetFinalImage()
        {
            // Copies the composite as last updated, without redrawing; use CreateFinalImage if the
            // layers may have changed since.
            return (Bitmap)compositeSurface.Clone();
        }

        /// <summary>
        /// Replaces the background image with the passed in image
        /// </summary>
        /// <param name="background">
        /// New background image
        /// </param>
        public void SetBackgroundBitmap(Bitmap background)
        {
            // Keeps the caller's bitmap by reference and does not repaint. The next Update reads
            // its pixels at the same coordinates as the surfaces.
            backgroundImage = background;
        }

        public Bitmap BackgroundBitmap
        {
            get
            {
                return backgroundImage;
            }
        }

        private Size size;
        public virtual Size Size {
            get {
                return size;
            }
            set {
                // Surfaces are rebuilt only on the first set or on a real size change. A rebuild
                // discards all layer content and the highlight bounds, so setting the same size
                // again does nothing.
                if(annotationSurface == null ||
                    size.Width != value.Width ||
                    size.Height != value.Height) {
                    size = value;
                    InitSurfaces();
                }
            }
        }

        protected virtual void InitSurfaces()
        {
            // The old bitmaps and composite Graphics are disposed first, yet drawables built
            // earlier from GetDrawingSurfaces still refer to them.
            DisposeSurfaces();
            PixelFormat surfaceFormat = PixelFormat.Format32bppPArgb;
            annotationSurface = new Bitmap(Size.Width, Size.Height, surfaceFormat);
            highlighterSurface = new Bitmap(Size.Width, Size.Height, surfaceFormat);
            ghostSurface = new Bitmap(Size.Width, Size.Height, surfaceFormat);

            compositeSurface = new Bitmap(Size.Width, Size.Height, surfaceFormat);
            // One Graphics is created for each composite bitmap and reused by every Update.
            compositeGraphics = Graphics.FromImage(compositeSurface);
            compositeGraphics.SmoothingMode = SmoothingMode.HighSpeed;

			// New surfaces hold no highlighter ink, so the highlight bounds return to the empty
			// sentinel.
			highlightsPresentRect = new Rectangle(-1, -1, 0, 0);
        }

        /// <summary>
        /// Hook that runs after a bulk edit's action returns without throwing. Draw skips
        /// compositing while the flag is set, so an override is where the composite can be brought
        /// up to date.
        /// </summary>
        protected virtual void HandleBulkEditFinished() {
        }

        /// <summary>
        /// Sets IsInBulkEdit around the action so each Draw only changes layers without
        /// recompositing. The flag is cleared in finally even if the action throws, but
        /// HandleBulkEditFinished runs only on success.
        /// </summary>
        public void DoBulkEdit(Action action) {
            isInBulkEdit = true;
            try {
                action();
                HandleBulkEditFinished();
            } finally {
                isInBulkEdit = false;
            }
        }

        private bool isInBulkEdit = false;
        public bool IsInBulkEdit { get { return isInBulkEdit; } }

        /// <summary>
        /// Clears the internal annotation surfaces
        /// </summary>
        protected void ClearSurfaces()
        {
            // The ghost surface is left as it is; Update only composites it when a caller passes
            // hasGhosts.
            ClearSurface(annotationSurface);
            ClearSurface(highlighterSurface);
            ClearSurface(compositeSurface);
        }

        /// <summary>
        /// Clears the annotations/highlights from the background image
        /// </summary>
        public virtual void Clear() {
            // Clears the layers, then recomposites everything so the background and entities show
            // again, and only then resets the highlight bounds.
            ClearSurfaces();
            UpdateAll();
			highlightsPresentRect = new Rectangle(-1, -1, 0, 0);
        }

        public void UpdateAll()
        {
            // Repaints the full surface with ghosts included; the highlighter layer is still
            // composited only if the highlight bounds intersect.
            Update(new Rectangle(0, 0, annotationSurface.Width, annotationSurface.Height), true, true);
        }
        /// <summary>
        /// Repaints the last dirty rectangle without ghosts; the highlighter layer is still
        /// governed by the highlight bounds.
        /// </summary>
        public void Update() {
            Update(false, false);
        }

        /// <summary>
        /// Duplicates are ignored. The entity is attached to this canvas but is not drawn until the
        /// next Update.
        /// </summary>
        public void AddEntity(GraphicalEntity entity) {
            if(!entities.Contains(entity)) {
                entity.ParentCanvas = this;
                entities.Add(entity);
            }
        }

        /// <summary>
        /// After detaching the entity, recomposites the area it covered so it disappears. Bounds is
        /// read after removal, so it must still describe where the entity was drawn.
        /// </summary>
        public void RemoveEntity(GraphicalEntity entity) {
            if(entities.Contains(entity)) {
                entity.ParentCanvas = null;
                entities.Remove(entity);
                Update(entity.Bounds, false, false);
            }
        }

        /// <summary>
        /// Walks from the topmost entity down and returns the first hit among entities with the
        /// given device id. Entities of other devices are skipped, and null means nothing was hit.
        /// </summary>
        public GraphicalEntity GetEntity(uint deviceId, int x, int y) {
            GraphicalEntity ret = null;
            for(int i = entities.Count - 1; i >= 0 && ret == null; i--) {
                if(entities[i].DeviceId == deviceId) {
                    ret = entities[i].GetEntity(x, y);
                }
            }
            return ret;
        }

        /// <summary>
        /// Same top-down hit test over all entities regardless of device, so overlapping entities
        /// resolve to the one drawn last.
        /// </summary>
        public GraphicalEntity GetEntity(int x, int y) {
            GraphicalEntity ret = null;
            for(int i = entities.Count - 1; i >= 0 && ret == null; i--) {
                ret = entities[i].GetEntity(x, y);
            }
            return ret;
        }
        /// <summary>
        /// Shifts the entries after the entity one place left and puts the entity last, so Update
        /// draws it on top: with A, [A,B,C] becomes [B,C,A]. An entity not in the list is ignored,
        /// and nothing is repainted here.
        /// </summary>
        public void BringToFront(GraphicalEntity entity) {
            int index = entities.IndexOf(entity);
            if(index >= 0) {
                for(int i = index; i < entities.Count - 1; i++) {
                    entities[i] = entities[i+1];
                }
                entities[entities.Count - 1] = entity;
            }
        }

        /// <summary>
        /// Reuses dirtyRect from the most recent Draw, so it is meaningful only right after one.
        /// </summary>
        protected void Update(bool highlighterChanged, bool hasGhosts) {
            Update(dirtyRect, highlighterChanged, hasGhosts);
        }

        /// <summary>
        /// Runs the action synchronously; being virtual, a subclass can choose where compositing
        /// runs.
        /// </summary>
        protected virtual void Invoke(Action action) {
            action();
        }

        /// <summary>
        /// Updates the composite surface
        /// </summary>
        public virtual void Update(Rectangle updateRect, bool highlighterChanged, bool hasGhosts)
        {
            Invoke(() => {
                // Keeps the clip and the source rectangles inside the bitmaps, since callers may
                // pass bounds that reach past the edges.
                AnnotationUtility.ClampToSurface(ref updateRect, Size);

                // The clip keeps the background, the layers and the entities drawn below from
                // painting outside the updated rectangle.
                compositeGraphics.Clip = new Region(updateRect);
                compositeGraphics.CompositingQuality = CompositingQuality.HighSpeed;
                // SourceCopy lets the background replace the old composite pixels outright instead
                // of blending over them.
                compositeGraphics.CompositingMode = CompositingMode.SourceCopy;
                compositeGraphics.CompositingQuality = CompositingQuality.HighSpeed;
                compositeGraphics.InterpolationMode = InterpolationMode.NearestNeighbor;
                compositeGraphics.PixelOffsetMode = PixelOffsetMode.HighSpeed;

                if(backgroundImage != null) {
                    compositeGraphics.DrawImage(backgroundImage, updateRect, updateRect, GraphicsUnit.Pixel);
                    // From here on, the layers blend over the background.
                    compositeGraphics.CompositingMode = CompositingMode.SourceOver;
                } else {
                    // Without a background the area is made transparent and the mode stays
                    // SourceCopy, so the annotation layer below replaces those pixels instead of
                    // blending.
                    DrawableBase.ClearBitmap(compositeSurface, updateRect);
                }


                // The same rectangle serves as source and destination because all surfaces share
                // one coordinate space.
                compositeGraphics.DrawImage(annotationSurface, updateRect, updateRect, GraphicsUnit.Pixel);

                // Ghost strokes are composited only when the caller says the last draw produced
                // some.
                if(hasGhosts) {
                    compositeGraphics.CompositingMode = CompositingMode.SourceOver;
                    compositeGraphics.DrawImage(ghostSurface, updateRect, updateRect, GraphicsUnit.Pixel);
                }

                // Skips the highlighter bitmap whenever the rectangle misses the bounds of the
                // highlighter ink drawn so far.
                if(updateRect.IntersectsWith(highlightsPresentRect)) {
                    compositeGraphics.CompositingMode = CompositingMode.SourceOver;
                    compositeGraphics.DrawImage(highlighterSurface, updateRect, updateRect, GraphicsUnit.Pixel);
                }


                // Every entity is drawn in list order on each update, but the clip limits the
                // pixels they touch to the rectangle.
                if(entities.Count > 0) {
                    compositeGraphics.CompositingMode = CompositingMode.SourceOver;

                    foreach(GraphicalEntity entity in entities) {
                        entity.Draw(compositeGraphics);
                    }

                }

                // Hook given the clamped rectangle, so a subclass can refresh the matching area of
                // whatever shows the composite.
                HandleSurfacesUpdated(updateRect);
            });
        }

        protected virtual void HandleSurfacesUpdated(Rectangle updateRect) {
        }
        
        /// <summary>
        /// Clears bitmap to completely transparent pixels
        /// </summary>
        /// <param name="surface">Bitmap to clear</param>
        private void ClearSurface(Bitmap surface)
        {
            DrawableBase.ClearBitmap(surface, new Rectangle(0, 0, surface.Width, surface.Height));
        }

        /// <summary>
        /// Creates a new pen with the specified color and width
        /// </summary>
        /// <param name="color">Pen color</param>
        /// <param name="width">Width of the pen in pixels</param>
        /// <returns>A new pen</returns>
        protected Pen CreatePen(System.Drawing.Color color, float width)
        {
            // On the Mac, whose surfaces hold the other pixel order, the red and blue channels are
            // swapped before the pen is made, unless ShouldSwapRedAndBlue is turned off.
            if(Platform.isMac && ShouldSwapRedAndBlue) {
                color = System.Drawing.Color.FromArgb(color.A, color.B, color.G, color.R);
            }
            // Round start and end caps, so each stroke segment ends in a half-width round tip.
            Pen ret = new Pen(new SolidBrush(color), width);
            ret.StartCap = LineCap.Round;
            ret.EndCap = LineCap.Round;
            return ret;
        }

        /// <summary>
        /// Creates a drawable appropriage of the specified annotation tool
        /// </summary>
        /// <param name="device">Device that is using the drawable</param>
        /// <param name="tool">Annotation tool type for which we need a drawable</param>
        /// <returns>A new drawable</returns>
        private DrawableBase CreateDrawable(PointerDevice device, AnnotationTool tool)
        {
            DrawableBase drawable = null;

            if (tool == AnnotationTool.Pen) {
                // Each drawable gets the current surface bitmaps, and the pen takes the canvas
                // smoothing setting as it is when the drawable is made.
                PenDrawable drawPenDrawable = new PenDrawable(UndoManager, GetDrawingSurfaces());
                drawPenDrawable.ApplySplineSmoothing = ApplySplineSmoothing;
                drawable = drawPenDrawable;
            }
            else if (tool == AnnotationTool.Highlighter)
            {
                drawable = new HighlighterDrawable(UndoManager, GetDrawingSurfaces());
                // The highlighter's ghost pen uses the tool's color at full opacity and the tool's
                // own Width, not GetWidth.
                System.Drawing.Color color = System.Drawing.Color.FromArgb(device.tools[AnnotationTool.Highlighter].ColorProperty.ARGB);
                drawable.SetGhostPen(CreatePen(Color.FromArgb(255, color.R, color.G, color.B), device.tools[AnnotationTool.Highlighter].SizeProperty.Width));
            }
            else if (tool == AnnotationTool.Line)
            {
                drawable = new LineDrawable(UndoManager, GetDrawingSurfaces());
            }
            else if (tool == AnnotationTool.Shape)
            {
                // The shape drawable and its brush come from the tool's current shape and color;
                // see CreateShapeDrawable.
                drawable = CreateShapeDrawable(((ShapeTool)device.tools[AnnotationTool.Shape]));
            }
            else if (tool == AnnotationTool.Eraser)
            {
                drawable = new EraserDrawable(UndoManager, GetDrawingSurfaces());
            }
            else
            {
                log.Error("Invalid annotation tool specified for a drawable");
                if(System.Diagnostics.Debugger.IsAttached){
                    System.Diagnostics.Debugger.Break();
                }
            }

            // Every drawable, shapes included, then gets a pen made from the tool's color and raw
            // Width. During replay, InternalLoadAnnotations replaces it with a GetWidth-sized pen
            // for pen, line, highlighter and eraser tools.
            drawable.SetPen(CreatePen(Color.FromArgb(device.tools[tool].ColorProperty.ARGB), device.tools[tool].SizeProperty.Width));
            return drawable;
        }

        /// <summary>
        /// Returns null for any shape other than the four handled ones, and InternalLoadAnnotations
        /// assigns that result as the device's drawable.
        /// </summary>
        protected DrawableBase CreateShapeDrawable(ShapeTool tool) {
            DrawableBase ret = null;
            switch(tool.ShapeProperty.CurrentShape) {
                case Shapes.Rectangle:
                    ret = new RectangleDrawable(UndoManager, GetDrawingSurfaces());
                    break;
                case Shapes.Oval:
                    ret = new OvalDrawable(UndoManager, GetDrawingSurfaces());
                    break;
                case Shapes.Triangle:
                    ret = new TriangleDrawable(UndoManager, GetDrawingSurfaces());
                    break;
                case Shapes.RightTriangle:
                    ret = new RightTriangleDrawable(UndoManager, GetDrawingSurfaces());
                    break;
            }
            if(ret != null) {
                System.Drawing.Color color = System.Drawing.Color.FromArgb(tool.ColorProperty.ARGB);
                // The shape brush swaps red and blue on the Mac without checking
                // ShouldSwapRedAndBlue.
                if(Platform.isMac) {
                    color = System.Drawing.Color.FromArgb(color.A, color.B, color.G, color.R);
                }
                // IsOutline is copied from the tool's color setting only when the drawable is a
                // ShapeDrawableBase.
                ret.SetBrush(new SolidBrush(color));
                ShapeDrawableBase shape = ret as ShapeDrawableBase;
                if(shape != null) {
                    shape.IsOutline = tool.ColorProperty.IsOutline;
                }
            }
            return ret;
        }

        /// <summary>
        /// When on, GetWidth maps size steps to the width fields instead of the tool's own Width,
        /// and loading annotations rescales those fields to Size.Width.
        /// </summary>
        public bool UseAutomaticWidths { get; set; }
        /// <summary>
        /// Trace: automatic widths with the Unknown source give eraserWidth for an eraser of any
        /// size. With the student source a Medium eraser gives mediumEraserWidth. Any size other
        /// than Small or Medium falls to the large value. The device is read only when automatic
        /// widths are off.
        /// </summary>
        private float GetWidth(PointerDevice device, AnnotationTool toolType, Sizes size) {
            float ret = 1;

            if(UseAutomaticWidths) {
                if(toolType == AnnotationTool.Eraser) {
                    if(AnnotationSource == AnnotationsSource.StudentAppConstructedResponse) {
                        if(size == Sizes.Small) {
                            ret = smallEraserWidth;
                        } else if(size == Sizes.Medium) {
                            ret = mediumEraserWidth;
                        } else {
                            ret = largeEraserWidth;
                        }
                    } else {
                        ret = eraserWidth;
                    }
                } else if(size == Sizes.Small) {
                    ret = smallPenWidth;
                } else if(size == Sizes.Medium) {
                    ret = mediumPenWidth;
                } else {
                    ret = largePenWidth;
                }
            } else {
                ret = device.tools[toolType].SizeProperty.Width;
            }
            return ret;
        }

        /// <summary>
        /// Orders commands by ascending Order. List.Sort is not stable, so commands with equal
        /// Order values may change their relative order.
        /// </summary>
        internal class AnnotationMetaOrderComparer : IComparer<IAnnotationMetaCommand> {
            public int Compare(IAnnotationMetaCommand x, IAnnotationMetaCommand y) {
                return x.Order.CompareTo(y.Order);
            }
        }

        /// <summary>
        /// Hook that runs after replay and after the temporary devices are disposed; it gets the
        /// collection as passed in, not the sorted copy.
        /// </summary>
        protected virtual void HandleLoadAnnotationsCompleted(ICollection<IAnnotationMetaCommand> metaCommands) {
        }

        /// <summary>
        /// Hook: when it returns false, Draw skips the drawable but still reports a change to
        /// HandleDrew.
        /// </summary>
        protected virtual bool AreDeviceAnnotationsVisible(uint deviceId) {
            return true;
        }

		/// <summary>
		/// Replays commands in the collection's enumeration order.
		/// </summary>
		public void LoadAnnotations(ICollection<IAnnotationMetaCommand> metaCommands, int origWidth, int origHeight) {
            InternalLoadAnnotations(metaCommands, origWidth, origHeight, false);
        }

		/// <summary>
		/// With shouldSort set, replays a copy ordered by each command's Order.
		/// </summary>
		public void LoadAnnotations(ICollection<IAnnotationMetaCommand> metaCommands, int origWidth, int origHeight, bool shouldSort) {
            InternalLoadAnnotations(metaCommands, origWidth, origHeight, shouldSort);
        }

        private void InternalLoadAnnotations(ICollection<IAnnotationMetaCommand> metaCommands, int origWidth, int origHeight, bool shouldSort)
        {
            // Rescales the width fields in proportion to the current surface width. With
            // Size.Width 1024, the student source gives pen widths of 3, 9 and about 17 and eraser
            // widths of 11, about 31 and 60.
            if (UseAutomaticWidths) {
                if (AnnotationSource == AnnotationsSource.StudentAppConstructedResponse) {
                    //The numbers are taken from the inspire sending the annotations back and it also has a PenWidthMultiplier and EraserWidthMultiplier - we use
                    //to compute the width. To have consistency, I plugged in those numbers and computed the ratios below.
                    smallPenWidth = Size.Width * .00292968750f;
                    mediumPenWidth = Size.Width * .00878906250f;
                    largePenWidth = Size.Width * .01660156200f;

                    smallEraserWidth = Size.Width * 0.0107421875f;
                    mediumEraserWidth = Size.Width * 0.0302734380f;
                    largeEraserWidth = Size.Width * 0.0585937500f;
                }
                else {
                    // Other sources get a single eraser width, rounded up to a whole pixel.
                    smallPenWidth = Size.Width  * 0.008042895f;
                    mediumPenWidth = Size.Width * 0.013404826f;
                    largePenWidth = Size.Width  * 0.018766755f;
                    eraserWidth = (float)Math.Ceiling(Size.Width * 0.042895444f);
                }
            }

            // Replay uses fresh devices keyed by command DeviceId, so each recorded device keeps
            // its own tool, color and size state, apart from any live device.
            Dictionary<uint, PointerDevice> virtualDevices = new Dictionary<uint, PointerDevice>();
            DoBulkEdit(() => {
                // Copies the commands so that sorting never reorders the caller's collection.
                List<IAnnotationMetaCommand> commands = new List<IAnnotationMetaCommand>(metaCommands);
                if(shouldSort) {
                    commands.Sort(new AnnotationMetaOrderComparer());
                }
                Point position = new Point();
                bool hasHighlights = false;

                // The flag is static, so it stops per-stroke alpha clamping in every
                // HighlighterDrawable while set. finally restores it even when an exception is
                // thrown.
                HighlighterDrawable.SuppressClamping = true;
                try {
                    foreach(IAnnotationMetaCommand command in commands) {
                        PointerDevice device = null;
                        if(virtualDevices.ContainsKey(command.DeviceId)) {
                            device = virtualDevices[command.DeviceId];
                        } else {
                            device = new PointerDevice();
                            device.id = command.DeviceId;
                            virtualDevices[command.DeviceId] = device;
                        }

                        // The command's tool id is cast straight to the enum.
                        AnnotationTool toolType = (AnnotationTool)command.AnnotationToolId;

                        // A new drawable is built only when the tool changes, so consecutive
                        // commands for one tool continue the same stroke state; the old drawable
                        // is disposed first.
                        if(device.CurrentDrawable == null ||
                             device.currentTool.ToolType != toolType) {

                            if(device.CurrentDrawable != null) {
                                device.CurrentDrawable.Dispose();
                            }

                            device.currentTool = device.tools[toolType];
                            // Marker commands get no drawable and are skipped below.
                            if(device.currentTool.ToolType != AnnotationTool.Marker) {
                                device.CurrentDrawable = CreateDrawable(device, device.currentTool.ToolType);
                            }
                        }

                        if(device.currentTool.ToolType != AnnotationTool.Marker) {
                            if(device.currentTool.ToolType == AnnotationTool.Pen ||
                                device.currentTool.ToolType == AnnotationTool.Line ||
                                device.currentTool.ToolType == AnnotationTool.Highlighter ||
                                device.currentTool.ToolType == AnnotationTool.Eraser) {

                                // A color change rebuilds the pen immediately; erasers keep their
                                // color.
                                if(device.currentTool.ToolType != AnnotationTool.Eraser &&
                                    command.Color != (int)device.tools[device.currentTool.ToolType].ColorProperty.CurrentColor) {
                                    device.tools[device.currentTool.ToolType].ColorProperty.CurrentColor = (ToolColor)command.Color;
                                    device.CurrentDrawable.SetPen(CreatePen(System.Drawing.Color.FromArgb(device.tools[device.currentTool.ToolType].ColorProperty.ARGB),
                                        GetWidth(device, device.currentTool.ToolType, device.tools[device.currentTool.ToolType].SizeProperty.CurrentSize)));
                                }

                                // The size is taken from every command and the pen is rebuilt at
                                // the matching width, so width changes take effect in the middle
                                // of a stream.
                                device.tools[device.currentTool.ToolType].SizeProperty.CurrentSize = (Sizes)command.Width;
                                device.CurrentDrawable.SetPen(CreatePen(System.Drawing.Color.FromArgb(device.tools[device.currentTool.ToolType].ColorProperty.ARGB), 
                                    GetWidth(device, device.currentTool.ToolType, device.tools[device.currentTool.ToolType].SizeProperty.CurrentSize)));
                            } else if(device.currentTool.ToolType == AnnotationTool.Shape) {
                                // A color or shape change swaps in a new shape drawable; otherwise
                                // the current one carries on.
                                if(command.Color != (int)device.tools[device.currentTool.ToolType].ColorProperty.CurrentColor) {
                                    device.tools[AnnotationTool.Shape].ColorProperty.CurrentColor = (ToolColor)command.Color;
                                    device.CurrentDrawable = CreateShapeDrawable((ShapeTool)device.tools[AnnotationTool.Shape]);
                                }
                                if(command.Shape != (int)device.tools[device.currentTool.ToolType].ShapeProperty.CurrentShape) {
                                    device.tools[AnnotationTool.Shape].ShapeProperty.CurrentShape = (Shapes)command.Shape;
                                    device.CurrentDrawable = CreateShapeDrawable((ShapeTool)device.tools[AnnotationTool.Shape]);
                                }
                            }
                            else if(device.currentTool.ToolType == AnnotationTool.Eraser && command.Width != (int)device.tools[device.currentTool.ToolType].SizeProperty.CurrentSize)
                            {
                                device.tools[device.currentTool.ToolType].SizeProperty.CurrentSize = (Sizes)command.Width;
                                device.CurrentDrawable.SetPen(CreatePen(System.Drawing.Color.FromArgb(device.tools[device.currentTool.ToolType].ColorProperty.ARGB), GetWidth(device, device.currentTool.ToolType, device.tools[device.currentTool.ToolType].SizeProperty.CurrentSize)));
                            }
                            if(device.currentTool.ToolType == AnnotationTool.Highlighter)
							{
								// On each highlighter command the ghost pen is rebuilt at full
								// opacity to match the current color and width, and the flag
								// requests the alpha clamp after the loop.
								System.Drawing.Color color = System.Drawing.Color.FromArgb(device.tools[device.currentTool.ToolType].ColorProperty.ARGB);
                                device.CurrentDrawable.SetGhostPen(CreatePen(Color.FromArgb(255, color.R, color.G, color.B), GetWidth(device, device.currentTool.ToolType, device.tools[device.currentTool.ToolType].SizeProperty.CurrentSize)));
                                hasHighlights = true;
                            }

                            // Positions are rescaled when recorded on a surface of another size:
                            // PosX 250 from width 800 on a 1600-wide surface becomes 500.
                            if(origWidth == this.annotationSurface.Width && origHeight == this.annotationSurface.Height) {
                                position.X = command.PosX;
                                position.Y = command.PosY;
                            } else {
                                double origXPercent = command.PosX/(double)origWidth;
                                double origYPercent = command.PosY/(double)origHeight;
                                double finalX = origXPercent * this.annotationSurface.Width;
                                double finalY = origYPercent * this.annotationSurface.Height;
                                position.X = (int)Math.Round(finalX);
                                position.Y = (int)Math.Round(finalY);
                            }

                            // Only the far edges are clamped; negative positions pass through to
                            // the drawable.
                            if(position.X > this.annotationSurface.Width - 1) {
                                position.X = this.annotationSurface.Width - 1;
                            }

                            if(position.Y > this.annotationSurface.Height - 1) {
                                position.Y = this.annotationSurface.Height - 1;
                            }

                            // Draw runs in bulk-edit mode here, so the layers change but the
                            // composite is not refreshed for each command.
                            Draw(command.DeviceId, device.tools[device.currentTool.ToolType], device.CurrentDrawable, position, command.IsLeftButtonDown, command.IsRightButtonDown);
                        }
                    }
                    if(hasHighlights) {
                        // Caps highlighter alpha at 128 across the highlight bounds in one pass
                        // after all strokes.
                        AnnotationUtility.ClampAlpha(this.highlighterSurface, this.highlightsPresentRect, 128);
                    }
                } finally {
                    HighlighterDrawable.SuppressClamping = false;
                }
            });

            // The temporary devices are disposed only after the bulk edit has finished.
            foreach(PointerDevice device in virtualDevices.Values) {
                device.Dispose();
            }

            HandleLoadAnnotationsCompleted(metaCommands);
        }

        /// <summary>
        /// Hook called after each drawable call, with whether the drawable reported changes.
        /// </summary>
        protected virtual void HandleDrew(uint deviceId, AnnotationToolBase tool, DrawableBase drawable, Point position, bool lButtonDown, bool rButtonDown, bool madeChanges) {
        }

        /// <summary>
        /// Hook called before the drawable paints.
        /// </summary>
        protected virtual void HandleDrawing(uint deviceId, AnnotationToolBase tool, DrawableBase drawable, Point position, bool lButtonDown, bool rButtonDown) {
        }

        /// <summary>
        /// Returns true for every device by default; subclasses can override it per device id.
        /// </summary>
        protected virtual bool IsPresenterDevice(uint deviceId) {
            return true;
        }

        /// <summary>
        /// Requests a drawable to draw on our annotation surface
        /// </summary>
        /// <param name="device">Device that requsted we draw</param>
        /// <param name="position">Position to draw at.  Locations are relative to the surface size</param>
		protected virtual void Draw(uint deviceId, AnnotationToolBase tool, DrawableBase drawable, Point position, bool lButtonDown, bool rButtonDown)
		{
			// Zeroed so that a drawable which draws nothing leaves an empty rectangle, and
			// compositing below is skipped.
			dirtyRect.X = 0;
			dirtyRect.Y = 0;
			dirtyRect.Width = 0;
			dirtyRect.Height = 0;

			bool hasChanges = false;
			bool gotGhosts = false;

			if (drawable != null)
			{
				HandleDrawing(deviceId, tool, drawable, position, lButtonDown, rButtonDown);
				if (AreDeviceAnnotationsVisible(deviceId)) {
					hasChanges = drawable.Draw(position, lButtonDown, rButtonDown, ref dirtyRect, ref gotGhosts);
				} else {
					// For a hidden device nothing is painted, but the call still counts as a
					// change for HandleDrew.
					hasChanges = true;
				}
				HandleDrew(deviceId, tool, drawable, position, lButtonDown, rButtonDown, hasChanges);
			}

			// Since dirtyRect was zeroed, this test passes unless the drawable moved it to
			// negative X and Y. The width and height test filters out draws that changed nothing,
			// and it keeps a null drawable from reaching the drawable's properties below.
			if (dirtyRect.X >= 0 || dirtyRect.Y >= 0)
			{
				if (dirtyRect.Width > 0 && dirtyRect.Height > 0)
				{
					// Clamped before it grows the highlight bounds, so those bounds are built from
					// a rectangle inside the surface.
					AnnotationUtility.ClampToSurface(ref dirtyRect, Size);
					if (drawable != null && drawable.AffectsHighlightLayer)
						UpdateHighlightsRect();

					// During a bulk edit the dirty area is not repainted; CreateFinalImage or
					// UpdateAll can repaint everything afterwards.
					if (!IsInBulkEdit) {
						Update(dirtyRect, drawable.AffectsHighlightLayer, gotGhosts);
					}
				}
			}

			if (gotGhosts)
				drewGhosts = true;
		}

		/// <summary>
		/// An empty or sentinel highlight bounds never intersects anything.
		/// </summary>
		public bool IntersectsHighlights(Rectangle r)
		{
			bool retVal = false;
			if (highlightsPresentRect.Width > 0 && highlightsPresentRect.Height > 0)
			{
				retVal = highlightsPresentRect.IntersectsWith(r);
			}

			return retVal;
		}

		/// <summary>
		/// Takes dirtyRect outright for the first highlight, otherwise grows the bounds to cover
		/// it. Moving the left or top edge out by an offset also widens by twice that offset:
		/// (10,10,20,20) with dirty X 4 becomes X 4, Width 32, right edge 36. A dirty right or
		/// bottom edge past the bounds extends them to it, and the result is clamped to the
		/// surface.
		/// </summary>
		protected void UpdateHighlightsRect()
		{
			if (highlightsPresentRect.X < 0)
			{
				highlightsPresentRect = dirtyRect;
			}
			else
			{
				if (dirtyRect.X < highlightsPresentRect.X)
				{
					int offset = highlightsPresentRect.X - dirtyRect.X;

					highlightsPresentRect.X -= offset;
					highlightsPresentRect.Width += offset * 2;
				}

				if (dirtyRect.Y < highlightsPresentRect.Y)
				{
					int offset = highlightsPresentRect.Y - dirtyRect.Y;

					highlightsPresentRect.Y -= offset;
					highlightsPresentRect.Height += offset * 2;
				}

				if (dirtyRect.Right > highlightsPresentRect.Right)
				{
					highlightsPresentRect.Width = (dirtyRect.Right - highlightsPresentRect.X);
				}

				if (dirtyRect.Bottom > highlightsPresentRect.Bottom)
				{
					highlightsPresentRect.Height = (dirtyRect.Bottom - highlightsPresentRect.Y);
				}

				AnnotationUtility.ClampToSurface(ref highlightsPresentRect, Size);
			}
		}

		/// <summary>
		/// Returns a new object referring to the bitmaps current at call time, so drawables made
		/// before a Size change keep the old, disposed bitmaps.
		/// </summary>
		protected DrawingSurfaces GetDrawingSurfaces()
		{
			DrawingSurfaces surfaces = new DrawingSurfaces();
			surfaces.AnnotationSurface = annotationSurface;
			surfaces.GhostSurface = ghostSurface;
			surfaces.HighlighterSurface = highlighterSurface;

			return surfaces;
		}

        /// <summary>
        /// The composite Graphics is disposed before its bitmap, and the fields keep pointing at
        /// the disposed objects.
        /// </summary>
        private void DisposeSurfaces()
        {
            if(annotationSurface != null) {
                annotationSurface.Dispose();
            }
            if(highlighterSurface != null) {
                highlighterSurface.Dispose();
            }
            if(ghostSurface != null) {
                ghostSurface.Dispose();
            }
            if(compositeGraphics != null) {
                compositeGraphics.Dispose();
            }
            if(compositeSurface != null) {
                compositeSurface.Dispose();
            }
        }

        /// <summary>
        /// Releases only the surfaces; the entities and the background bitmap are not disposed
        /// here.
        /// </summary>
        public virtual void Dispose() {
            DisposeSurfaces();
        }
    }
}
