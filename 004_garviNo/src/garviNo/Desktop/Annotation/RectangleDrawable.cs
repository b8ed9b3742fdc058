/*
 * Previews an axis-aligned rectangle between the anchor and the mouse on the ghost surface,
 * squaring it while the right button is held. Each DrawShape call erases an area spanning the new
 * and previous bounds, outlines the rectangle with a 5-pixel pen or fills it, and remembers the
 * bounds. It then reports an undo area 6 pixels larger on each side and the dirty region to the
 * base class.
 */
namespace garviNo.Desktop.Annotation
{
  public class RectangleDrawable : ShapeDrawableBase
  {
    /// <summary>
    /// Together these hold the bounds from this call and the last, so the next call's dirty area
    /// also clears the old rectangle.
    /// </summary>
    private System.Drawing.Rectangle currentRect;
    private System.Drawing.Rectangle previousRect;

    public RectangleDrawable(IAnnotationUndoManager undoManager, DrawingSurfaces surfaces) : base(undoManager, surfaces) { }

    protected override void DrawShape(ref System.Drawing.Rectangle dirtyRect, ref bool hasGhosts)
    {
      this.currentRect.X = System.Math.Min(this.AnchorPosition.X, this.MousePosition.X);
      this.currentRect.Y = System.Math.Min(this.AnchorPosition.Y, this.MousePosition.Y);
      int width = System.Math.Abs(this.AnchorPosition.X - this.MousePosition.X);
      int height = System.Math.Abs(this.AnchorPosition.Y - this.MousePosition.Y);
      

      // Both sides become the larger one, with X or Y shifted so the square grows toward the
      // mouse. For example, anchor (50,50) and mouse (20,90) give x=20, w=30, h=40; x becomes 10,
      // so the square covers 10..50 horizontally.
      if (this.RButtonDown)
      {
        // make symmetric
        if (this.MousePosition.Y > this.AnchorPosition.Y)
        {
          // down and to the right
          if (this.MousePosition.X < this.AnchorPosition.X && height > width)
          {
            this.currentRect.X = this.currentRect.X - (height - width);
          }
          width = height = System.Math.Max(width, height);
        }
        else
        {
          // up and to the right
          if (width > height)
          {
            // For a mouse above the anchor that is wider than tall, moving Y up keeps the bottom
            // edge on the anchor's Y.
            this.currentRect.Y = this.currentRect.Y - (width - height);
          }
          else if (this.MousePosition.X < this.AnchorPosition.X)
          {
            this.currentRect.X = this.currentRect.X - (height - width);
          }
          width = height = System.Math.Max(width, height);
        }
      }
      this.currentRect.Width = width;
      this.currentRect.Height = height;
      
      // Using the union of the current and previous bounds lets a shrinking drag erase what it no
      // longer covers.
      dirtyRect = GetDirtyRectangle(currentRect, previousRect, 6);
      hasGhosts = true;

      ClearBitmap(this.Surfaces.GhostSurface, dirtyRect);
      using (System.Drawing.Graphics ghostGraphics = System.Drawing.Graphics.FromImage(this.Surfaces.GhostSurface))
      {
        ghostGraphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
        ghostGraphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
        if (this.IsOutline)
        {
          ghostGraphics.DrawRectangle(new System.Drawing.Pen(this.CurrentBrush, 5), currentRect );
        }
        else
        {
          ghostGraphics.FillRectangle(this.CurrentBrush, currentRect);
        }
      }

      previousRect = currentRect;
      // The undo rectangle is the bounds grown by 6 per side; for example, (20,20,30,40) becomes
      // (14,14,42,52).
      base.UpdateUndoRect(new System.Drawing.Rectangle(currentRect.X-6, currentRect.Y-6, currentRect.Width+12, currentRect.Height+12));
      base.NotifyDirty(ref dirtyRect);
    }
  }
}
