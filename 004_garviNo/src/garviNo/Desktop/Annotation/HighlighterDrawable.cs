/*
 * A highlighter tool that paints onto the highlighter surface. With the left button held it draws
 * segments between successive mouse points, or a dot when the mouse has not moved. With the right
 * button it previews a straight line from the press point on the ghost surface and commits that
 * line to the highlighter surface on release. After each change the alpha of the touched area is
 * clamped to 128 unless the static SuppressClamping switch is on.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Utility;

namespace garviNo.Desktop.Annotation
{
    public class HighlighterDrawable : DrawableBase
    {
        public HighlighterDrawable(IAnnotationUndoManager undoManager, DrawingSurfaces surfaces) : base(undoManager, surfaces) 
        {

        }
        
        /// <summary>
        /// Static, so one switch turns clamping off for every highlighter instance at once.
        /// </summary>
        public static bool SuppressClamping { get; set; }

        public override bool AffectsHighlightLayer { get { return true; } }

        /// <summary>
        /// Only right-button drags produce a preview line; left-button strokes are drawn directly.
        /// </summary>
        public override bool DrawsGhosts(bool whenLeftButtonDown, bool whenRightButtonDown)
        {
            // returns true if to compute ghosts
            return whenRightButtonDown ? true : false;
        }

        protected override void OnRButtonDown(ref Rectangle dirtyRect)
        {
            base.OnRButtonDown(ref dirtyRect);
            // Both points start at the press location, so the preview line begins where the right
            // button went down.
            PreviousMousePosition = AnchorPosition = MousePosition;
        }

        /// <summary>
        /// Cached for dots; it is rebuilt only when the pen colour differs from the cached brush
        /// colour.
        /// </summary>
        private SolidBrush pointBrush;

        /// <summary>
        /// Returns true on every call, since each left-button event paints either a dot or a
        /// segment.
        /// </summary>
        protected override bool LButtonDownDraw(ref Rectangle dirtyRect, ref bool hasGhosts)
        {
            // only need to clamp the part of the bitmap that changed
            dirtyRect = GetDirtyRectangle(PreviousMousePosition, MousePosition, 2 * (int) CurrentPen.Width);

            // A zero-length line would paint nothing, so a filled circle with the pen's width
            // stands in; a 10-pixel pen gives a 10x10 circle centred on the mouse.
            if(PreviousMousePosition.X == MousePosition.X && PreviousMousePosition.Y == MousePosition.Y) 
            {
                if (pointBrush == null || pointBrush.Color != CurrentPen.Color)
                    pointBrush = new SolidBrush(CurrentPen.Color);

                var halfwidth = (float)CurrentPen.Width * .5f;
                DrawEllipse(pointBrush, RectangleF.FromLTRB(
                    MousePosition.X - halfwidth,
                    MousePosition.Y - halfwidth,
                    MousePosition.X + halfwidth,
                    MousePosition.Y + halfwidth));
               }
            else
                DrawLine(PreviousMousePosition, MousePosition);

            // Only 50% opaque, max
            if (!SuppressClamping)
                AnnotationUtility.ClampAlpha(Surfaces.HighlighterSurface, dirtyRect, 128);
            
            return true;
        }

        /// <summary>
        /// Redraws only when the mouse moved. The cleared area spans the anchor, previous and
        /// current points, so the old preview line is erased before the new one is drawn.
        /// </summary>
        protected override bool RButtonDownDraw(ref Rectangle dirtyRect, ref bool hasGhosts)
        {
            bool hasChanged = false;
            // added 2*GhostPen.Width to get into the visible range
            dirtyRect = GetDirtyRectangle(AnchorPosition, PreviousMousePosition, MousePosition, 2 * (int)GhostPen.Width);
            if (PreviousMousePosition.X != MousePosition.X || PreviousMousePosition.Y != MousePosition.Y)
            {
                ClearBitmap(Surfaces.GhostSurface, dirtyRect);
                using (Graphics g = Graphics.FromImage(Surfaces.GhostSurface))
                {
                    g.SmoothingMode = SmoothingMode.HighQuality;
                    g.CompositingMode = CompositingMode.SourceOver;
                    g.DrawLine(GhostPen, AnchorPosition.X, AnchorPosition.Y, MousePosition.X, MousePosition.Y);
                }
                // Only 50% opaque, max
                if (!SuppressClamping)
                    AnnotationUtility.ClampAlpha(Surfaces.GhostSurface, dirtyRect, 128);
                hasGhosts = true;
                hasChanged = true;
            }
            return hasChanged;
        }

        /// <summary>
        /// Reports a change only when the committed line's dirty area is non-empty.
        /// </summary>
        protected override bool OnRButtonUp(ref Rectangle dirtyRect)
        {
            base.OnRButtonUp(ref dirtyRect);
            PersistGhostDrawing(ref dirtyRect);
            return dirtyRect.Width > 0 && dirtyRect.Height > 0;
        }

        /// <summary>
        /// Clears the whole ghost surface, not just the dirty area, so no preview remains, then
        /// draws the final line from anchor to release point on the highlighter surface.
        /// </summary>
        private void PersistGhostDrawing(ref Rectangle dirtyRect)
        {
            dirtyRect = GetDirtyRectangle(AnchorPosition, PreviousMousePosition, MousePosition, 2 * (int)GhostPen.Width);
            ClearBitmap(Surfaces.GhostSurface, new Rectangle(0, 0, Surfaces.GhostSurface.Width, Surfaces.GhostSurface.Height));
            // temporarily change color
            Pen origPen = (Pen)this.CurrentPen.Clone();
            origPen.Color = Color.FromArgb(this.CurrentPen.Color.A, this.CurrentPen.Color.R, this.CurrentPen.Color.G, this.CurrentPen.Color.B);
            DrawLine(AnchorPosition, MousePosition, origPen);
            origPen.Dispose();
            // Only 50% opaque, max
            if (!SuppressClamping)
                AnnotationUtility.ClampAlpha(Surfaces.HighlighterSurface, dirtyRect, 128);
        }

        private void DrawLine(Point point1, Point point2)
        {
            DrawLine(point1, point2, this.CurrentPen);
        }

        /// <summary>
        /// Each call opens and disposes its own Graphics on the highlighter surface with
        /// high-quality smoothing.
        /// </summary>
        private void DrawLine(Point point1, Point point2, Pen pen)
        {
            using (Graphics g = Graphics.FromImage(Surfaces.HighlighterSurface)) 
            {
                g.SmoothingMode = SmoothingMode.HighQuality;
                g.DrawLine(this.CurrentPen, point1.X, point1.Y, point2.X, point2.Y);
            }
        }

        private void DrawEllipse(Brush brush, RectangleF rect)
        {
            using (Graphics g = Graphics.FromImage(Surfaces.HighlighterSurface))
            {
                g.SmoothingMode = SmoothingMode.HighQuality;
                g.FillEllipse(pointBrush, rect);
            }
        }
    }
}
