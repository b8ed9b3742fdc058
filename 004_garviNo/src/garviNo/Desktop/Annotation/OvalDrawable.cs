/*
 * Previews an ellipse on the ghost surface, bounded by the rectangle between the anchor and the
 * mouse. While the right button is held, the bounds are squared so the ellipse becomes a circle.
 * Each DrawShape call clears an area spanning the new and previous bounds, draws either an outline
 * with a 5-pixel pen or a filled ellipse, and keeps the bounds for the next call. It then hands an
 * enlarged undo rectangle and the dirty region to the base class.
 */
namespace garviNo.Desktop.Annotation
{
  public class OvalDrawable : ShapeDrawableBase
  {
    /// <summary>
    /// These are the bounds from this call and from the last call; previousRect lets the next
    /// call's dirty area include the old ellipse so it gets erased.
    /// </summary>
    private System.Drawing.Rectangle currentRect;
    private System.Drawing.Rectangle previousRect;

    public OvalDrawable(IAnnotationUndoManager undoManager, DrawingSurfaces surfaces) : base(undoManager, surfaces) { }

    protected override int UndoApronSize
    {
      get { return 40; }
    }

    protected override void DrawShape(ref System.Drawing.Rectangle dirtyRect, ref bool hasGhosts)
    {
      this.currentRect.X = System.Math.Min(this.AnchorPosition.X, this.MousePosition.X);
      this.currentRect.Y = System.Math.Min(this.AnchorPosition.Y, this.MousePosition.Y);
      int width = System.Math.Abs(this.AnchorPosition.X - this.MousePosition.X);
      int height = System.Math.Abs(this.AnchorPosition.Y - this.MousePosition.Y);
      
      // Squaring sets both sides to the larger one and shifts X left when the mouse is left of the
      // anchor. For example, anchor (100,100) and mouse (70,150) give x=70, w=30, h=50; x becomes
      // 50 and the size becomes 50, so the right edge stays at the anchor.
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
            // When the mouse is above the anchor and the drag is wider than tall, Y moves up so
            // the bottom stays on the anchor. Anchor (100,100) and mouse (160,80) give y=80, w=60,
            // h=20, which becomes y=40 with size 60.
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
      
      dirtyRect = GetDirtyRectangle(currentRect, previousRect, 40);
      hasGhosts = true;

      ClearBitmap(this.Surfaces.GhostSurface, dirtyRect);
      using (System.Drawing.Graphics ghostGraphics = System.Drawing.Graphics.FromImage(this.Surfaces.GhostSurface))
      {
        ghostGraphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
        ghostGraphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
        if (this.IsOutline)
        {
          ghostGraphics.DrawEllipse(new System.Drawing.Pen(this.CurrentBrush, 5), currentRect );
        }
        else
        {
          ghostGraphics.FillEllipse(this.CurrentBrush, currentRect);
        }
      }

      previousRect = currentRect;
      // The undo area is the bounds grown by 6 on each side. For example, (10,10,50,50) becomes
      // (4,4,62,62).
      base.UpdateUndoRect(new System.Drawing.Rectangle(currentRect.X-6, currentRect.Y-6, currentRect.Width+12, currentRect.Height+12));
      base.NotifyDirty(ref dirtyRect);
    }
  }
}
