using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Utility;
using Lightwave.Core;

namespace garviNo.Desktop.Annotation
{
    /// <summary>
    /// Draws the bitmap for the new triangle that the user is drawing.  
    /// </summary>    
    public class TriangleDrawable : ShapeDrawableBase
    {
        /// <summary>
        /// Bounds of the triangle in the current draw.
        /// </summary>
        private Rectangle currentRect = new Rectangle();   // last calculated rectangle that triangle is drawn within

        /// <summary>
        /// Bounds from the previous draw, merged into the dirty area so a shrinking triangle leaves
        /// no stale pixels.
        /// </summary>
        private Rectangle previousRect = new Rectangle();  // rectangle enclosed in triangle that was painted previous mouse event

        public TriangleDrawable(IAnnotationUndoManager undoManager, DrawingSurfaces surfaces): base(undoManager, surfaces)
        {}


        protected override void DrawShape(ref Rectangle dirtyRect, ref bool hasGhosts)
        {
            this.currentRect.X = Math.Min(AnchorPosition.X, MousePosition.X); // x coordinate of rect where triangle is enclosed
            this.currentRect.Y = Math.Min(AnchorPosition.Y, MousePosition.Y);  // y coordinate of rect where trinangle is enclosed

            // These hold the horizontal and vertical spans despite their names, and are assigned
            // to Width and Height in that same crossed way.
            var rectHeight = Math.Abs(AnchorPosition.X - MousePosition.X);
            var rectWidth = Math.Abs(AnchorPosition.Y - MousePosition.Y);

            // With the right button held, the triangle is forced to equal width and height. The
            // origin shifts so the square grows away from the anchor: left when dragging left, up
            // when dragging up.
            if (this.RButtonDown)
            {
                if (MousePosition.Y > AnchorPosition.Y)
                {
                    if (MousePosition.X < AnchorPosition.X && rectWidth > rectHeight)
                    {
                        // For example, anchor (100,100) and mouse (90,130) give spans 10 and 30; X
                        // moves from 90 to 70 and the side becomes 30.
                        this.currentRect.X = this.currentRect.X - (rectWidth - rectHeight);
                    }

                    rectHeight = rectWidth = Math.Max(rectHeight, rectWidth);
                }
                else
                {
                    if (rectHeight > rectWidth)
                    {
                        this.currentRect.Y = this.currentRect.Y - (rectHeight - rectWidth);
                    }
                    else
                    {
                        if (MousePosition.X < AnchorPosition.X)
                        {
                            this.currentRect.X = this.currentRect.X - (rectWidth - rectHeight);
                        }
                    }

                    rectHeight = rectWidth = Math.Max(rectHeight, rectWidth);
                }
            }

            //Update the width and height
            this.currentRect.Width = rectHeight;
            this.currentRect.Height = rectWidth;

            //Create triangles points for the specified inner rectangle              
            var pts = new Point[3];
            // Dragging down points the apex downward, at the bottom centre; otherwise the apex is
            // at the top centre.
            if (MousePosition.Y > AnchorPosition.Y)
            {

                pts[0] = new Point(this.currentRect.X, this.currentRect.Y);
                // The apex X is rounded down, so for an odd width it sits half a pixel left of
                // true centre.
                pts[1] = new Point(this.currentRect.X + (int)(rectHeight * 0.5), this.currentRect.Y + rectWidth);
                pts[2] = new Point(this.currentRect.X + rectHeight, this.currentRect.Y);
            }
            else
            {

                pts[0] = new Point(this.currentRect.X, this.currentRect.Y + rectWidth);
                pts[1] = new Point(this.currentRect.X + (int)(rectHeight * 0.5), this.currentRect.Y);
                pts[2] = new Point(this.currentRect.X + rectHeight, this.currentRect.Y + rectWidth);
            }

            // The 28-pixel margin covers the 5-pixel outline pen and antialiasing, so no edge
            // pixels are left behind when the ghost is cleared.
            dirtyRect = GetDirtyRectangle(this.currentRect, this.previousRect, 28);

            hasGhosts = true;

            var surfaces = this.Surfaces;

            // Clear area around previous drawing, if any
            DrawableBase.ClearBitmap(surfaces.GhostSurface, dirtyRect);

            // Create graphics from Bitmap region to draw on
            using (var graphics = Graphics.FromImage(this.Surfaces.GhostSurface))
            {
                graphics.SmoothingMode = SmoothingMode.HighQuality;
                graphics.CompositingMode = CompositingMode.SourceOver;

                if (this.IsOutline)
                {
                    graphics.DrawPolygon(new Pen(this.CurrentBrush, 5f), pts);
                }
                else
                {
                    // Draws the triangle in the ghost surface
                    graphics.FillPolygon(this.CurrentBrush, pts);
                }

                // Store calculated rectangle so that we can clean up next time triangle bounds shrink
                this.previousRect = this.currentRect;

                // The undo area uses the same 28-pixel margin on each side, which is why 56 is
                // added to the width and height.
                UpdateUndoRect(new Rectangle(this.currentRect.X - 28, this.currentRect.Y - 28, this.currentRect.Width + 56, this.currentRect.Height + 56));
            }
            
            // Records the area drawn so button release can persist exactly this region.
            NotifyDirty(ref dirtyRect);
        }
    }
}
