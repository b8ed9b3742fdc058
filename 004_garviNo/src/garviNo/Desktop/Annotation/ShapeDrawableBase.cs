using System.Drawing;

namespace garviNo.Desktop.Annotation
{
    /// <summary>
    /// Base class for all IDrawable objects that draw shapes (such as Ellipse, Triangle, Rectangle)
    /// </summary>
    public abstract class ShapeDrawableBase : DrawableBase
    {
        /// <summary>
        /// Bounds of the last ghost drawn by DrawShape; committed and then reset to Rectangle.Empty
        /// when the drag ends.
        /// </summary>
        private Rectangle drawnDirtyRect = new Rectangle();

        protected ShapeDrawableBase(IAnnotationUndoManager undoManager, DrawingSurfaces surfaces): base(undoManager, surfaces)
        {}

        protected abstract void DrawShape(ref Rectangle dirtyRect, ref bool hasGhosts);   
     
        /// <summary>
        /// Subclasses call this after each ghost draw so button release knows which region to
        /// persist; the rectangle is copied field by field.
        /// </summary>
        protected void NotifyDirty(ref Rectangle rect)
        {
            this.drawnDirtyRect.X = rect.X;
            this.drawnDirtyRect.Y = rect.Y;
            this.drawnDirtyRect.Width = rect.Width;
            this.drawnDirtyRect.Height = rect.Height;
        }

        /// <summary>
        /// Returns true if drawing mode is outline, or false if drawing mode is fill
        /// </summary>
        public virtual bool IsOutline { get; set; }

        public override bool DrawsGhosts(bool whenLeftButtonDown, bool whenRightButtonDown)
        {
            // draw ghost when the user is drawing with left or right button 
            return whenLeftButtonDown || whenRightButtonDown;
        }

        /// <summary>
        /// Redraws the ghost only when the mouse moved or a button state changed, so repeated
        /// events at the same position do no work; always returns false.
        /// </summary>
        protected override bool LButtonDownDraw(ref Rectangle dirtyRect, ref bool hasGhosts)
        {
            if ((this.PreviousMousePosition.X != this.MousePosition.X ||
                this.PreviousMousePosition.Y != this.MousePosition.Y || this.RButtonDown != this.WasRButtonDown
                || this.LButtonDown != this.WasLButtonDown))
            {
                this.DrawShape(ref dirtyRect, ref hasGhosts);
            }

            return false;
        }

        protected override bool RButtonDownDraw(ref Rectangle dirtyRect, ref bool hasGhosts)
        {
            if ((this.PreviousMousePosition.X != this.MousePosition.X ||
                this.PreviousMousePosition.Y != this.MousePosition.Y || this.RButtonDown != this.WasRButtonDown
                || this.LButtonDown != this.WasLButtonDown))
            {
                this.DrawShape(ref dirtyRect, ref hasGhosts);
            }

            return false;
        }

        /// <summary>
        /// Notifies this object that a left mouse button action is finished and for the side effect of storing the shape on the Annotation Surface.
        /// </summary>
        protected override bool OnLButtonUp(ref Rectangle dirtyRect)
        {
            base.OnLButtonUp(ref dirtyRect);

            // The ghost is persisted before dirtyRect is overwritten, so the caller receives the
            // area of the committed shape.
            PersistGhostLayerToAnnotation(ref drawnDirtyRect);

            dirtyRect.X = this.drawnDirtyRect.X;
            dirtyRect.Y = this.drawnDirtyRect.Y;
            dirtyRect.Width = this.drawnDirtyRect.Width;
            dirtyRect.Height = this.drawnDirtyRect.Height;

            // Reset so a later release without a new drag persists an empty region instead of the
            // previous shape again.
            drawnDirtyRect = Rectangle.Empty;

            // An empty or zero-sized region, such as a click with no drag, reports that nothing
            // needs repainting.
            return (dirtyRect.Width > 0 && dirtyRect.Height > 0);
        }

        protected override bool OnRButtonUp(ref Rectangle dirtyRect)
        {
            base.OnRButtonUp(ref dirtyRect);

            var redraw = false;

            // While the left button is still held the drag goes on, so the ghost is kept and
            // nothing is committed yet.
            if (!this.LButtonDown)
            {
                PersistGhostLayerToAnnotation(ref drawnDirtyRect);

                dirtyRect.X = this.drawnDirtyRect.X;
                dirtyRect.Y = this.drawnDirtyRect.Y;
                dirtyRect.Width = this.drawnDirtyRect.Width;
                dirtyRect.Height = this.drawnDirtyRect.Height;

                drawnDirtyRect = Rectangle.Empty;

                redraw = (dirtyRect.Width > 0 && dirtyRect.Height > 0);
            }

            return redraw;
        }
    }
}
