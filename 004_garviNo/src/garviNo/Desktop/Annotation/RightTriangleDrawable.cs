/*
 * Previews a right triangle on the ghost surface with its right angle at the anchor. A free drag
 * puts the legs along the axes out to the mouse's Y and X, with the drag rectangle as the bounds.
 * With the right button held, the anchor-to-mouse distance is taken as a hypotenuse, and the legs
 * become side·√3/2 and side/2. The longer leg lies along the axis of greater drag extent and
 * points toward the mouse's quadrant. Each call then clears an area spanning the old and new
 * bounds, outlines or fills the triangle, and reports an undo area 28 pixels larger per side.
 */
namespace garviNo.Desktop.Annotation
{
  public class RightTriangleDrawable : ShapeDrawableBase
  {
    /// <summary>
    /// Keeping the last call's bounds in previousRect lets the next dirty area erase the old
    /// triangle.
    /// </summary>
    private System.Drawing.Rectangle currentRect;
    private System.Drawing.Rectangle previousRect;

    public RightTriangleDrawable(IAnnotationUndoManager undoManager, DrawingSurfaces surfaces) : base(undoManager, surfaces) { }

    protected override void DrawShape(ref System.Drawing.Rectangle dirtyRect, ref bool hasGhosts)
    {
      System.Drawing.Point [] points = new System.Drawing.Point[3];
      int width = System.Math.Abs(this.AnchorPosition.X - this.MousePosition.X);
      int height = System.Math.Abs(this.AnchorPosition.Y - this.MousePosition.Y);

      if (this.RButtonDown)
      {
        // This is the straight-line distance from the anchor to the mouse. For example, anchor
        // (0,0) and mouse (30,40) give side 50, so longLeg is (int)43.30, which is 43, and
        // shortLeg is 25.
        double side = System.Math.Sqrt(System.Math.Pow(System.Math.Abs(this.MousePosition.X - this.AnchorPosition.X), 2) + System.Math.Pow(System.Math.Abs(this.MousePosition.Y - this.AnchorPosition.Y), 2));
        points[0] = this.AnchorPosition;
        int longLeg = (int)(0.5 * side * System.Math.Sqrt(3));
        int shortLeg = (int)(0.5 * side);
        points[0] = new System.Drawing.Point(this.AnchorPosition.X, this.AnchorPosition.Y);
            
        // Down and to the right
        if (this.MousePosition.Y > this.AnchorPosition.Y)
        {
          if (this.MousePosition.X > this.AnchorPosition.X)
          {
            // A drag wider than tall puts the long leg horizontally. In the example above, width
            // 30 is less than height 40, so the else branch gives vertices (0,0), (25,0), (0,43)
            // and bounds 0..25 by 0..43.
            if (width > height)
            {
              points[1] = new System.Drawing.Point(this.AnchorPosition.X + longLeg, this.AnchorPosition.Y);
              points[2] = new System.Drawing.Point(this.AnchorPosition.X, this.AnchorPosition.Y + shortLeg);
              this.currentRect = System.Drawing.Rectangle.FromLTRB(this.AnchorPosition.X, this.AnchorPosition.Y, this.AnchorPosition.X + longLeg, this.AnchorPosition.Y + shortLeg);
            }
            else
            {
              points[1] = new System.Drawing.Point(this.AnchorPosition.X + shortLeg, this.AnchorPosition.Y);
              points[2] = new System.Drawing.Point(this.AnchorPosition.X, this.AnchorPosition.Y + longLeg);
              this.currentRect = System.Drawing.Rectangle.FromLTRB(this.AnchorPosition.X, this.AnchorPosition.Y, this.AnchorPosition.X + shortLeg, this.AnchorPosition.Y + longLeg);
            }
          }
          else
          {
            // With the mouse left of or level with the anchor, the horizontal leg extends left and
            // the bounds start at the anchor minus that leg.
            if (width > height)
            {
              points[1] = new System.Drawing.Point(this.AnchorPosition.X - longLeg, this.AnchorPosition.Y);
              points[2] = new System.Drawing.Point(this.AnchorPosition.X, this.AnchorPosition.Y + shortLeg);
              this.currentRect = System.Drawing.Rectangle.FromLTRB(this.AnchorPosition.X - longLeg, this.AnchorPosition.Y, this.AnchorPosition.X, this.AnchorPosition.Y + shortLeg);
            }
            else
            {
              points[1] = new System.Drawing.Point(this.AnchorPosition.X - shortLeg, this.AnchorPosition.Y);
              points[2] = new System.Drawing.Point(this.AnchorPosition.X, this.AnchorPosition.Y + longLeg);
              this.currentRect = System.Drawing.Rectangle.FromLTRB(this.AnchorPosition.X - shortLeg, this.AnchorPosition.Y, this.AnchorPosition.X, this.AnchorPosition.Y + longLeg);
            }
          }
        }
        else  // Up and to the right
        {
          // Here the vertical leg extends upward, so the bounds run from the anchor's Y minus that
          // leg down to the anchor.
          if (this.MousePosition.X > this.AnchorPosition.X)
          {
            if (width > height)
            {
              points[1] = new System.Drawing.Point(this.AnchorPosition.X + longLeg, this.AnchorPosition.Y);
              points[2] = new System.Drawing.Point(this.AnchorPosition.X, this.AnchorPosition.Y - shortLeg);
              this.currentRect = System.Drawing.Rectangle.FromLTRB(this.AnchorPosition.X, this.AnchorPosition.Y - shortLeg, this.AnchorPosition.X + longLeg, this.AnchorPosition.Y );
            }
            else
            {
              points[1] = new System.Drawing.Point(this.AnchorPosition.X + shortLeg, this.AnchorPosition.Y);
              points[2] = new System.Drawing.Point(this.AnchorPosition.X, this.AnchorPosition.Y - longLeg);
              this.currentRect = System.Drawing.Rectangle.FromLTRB(this.AnchorPosition.X, this.AnchorPosition.Y - longLeg, this.AnchorPosition.X + shortLeg, this.AnchorPosition.Y);
            }
          }
          else
          {
            if (width > height)
            {
              points[1] = new System.Drawing.Point(this.AnchorPosition.X - longLeg, this.AnchorPosition.Y);
              points[2] = new System.Drawing.Point(this.AnchorPosition.X, this.AnchorPosition.Y - shortLeg);
              this.currentRect.X = this.currentRect.X - longLeg;
              this.currentRect = System.Drawing.Rectangle.FromLTRB(this.AnchorPosition.X - longLeg, this.AnchorPosition.Y - shortLeg, this.AnchorPosition.X, this.AnchorPosition.Y );
            }
            else
            {
              points[1] = new System.Drawing.Point(this.AnchorPosition.X - shortLeg, this.AnchorPosition.Y);
              points[2] = new System.Drawing.Point(this.AnchorPosition.X, this.AnchorPosition.Y - longLeg);
              this.currentRect.X = this.currentRect.X - shortLeg;
              this.currentRect = System.Drawing.Rectangle.FromLTRB(this.AnchorPosition.X - shortLeg, this.AnchorPosition.Y - longLeg, this.AnchorPosition.X, this.AnchorPosition.Y);
            }
          }
        }
      }
      else
      {
        // In a free drag the bounds are the drag rectangle itself. When the mouse shares an X or a
        // Y with the anchor, two vertices coincide and the triangle collapses to a line.
        this.currentRect.X = System.Math.Min(this.AnchorPosition.X, this.MousePosition.X);
        this.currentRect.Y = System.Math.Min(this.AnchorPosition.Y, this.MousePosition.Y);
        this.currentRect.Width = width;
        this.currentRect.Height = height;

        points[0] = new System.Drawing.Point(this.AnchorPosition.X, this.AnchorPosition.Y);
        // The vertex order is anchor, then below or above it at the mouse's Y, then beside it at
        // the mouse's X, so the right angle sits at the anchor.
        points[1] = new System.Drawing.Point(this.AnchorPosition.X, this.MousePosition.Y);
        points[2] = new System.Drawing.Point(this.MousePosition.X, this.AnchorPosition.Y);
      }
      
      // The dirty area covers both the current and the previous bounds, so clearing it removes the
      // old triangle before the new one is drawn.
      dirtyRect = GetDirtyRectangle(this.currentRect, this.previousRect, 28);
      hasGhosts = true;

      ClearBitmap(this.Surfaces.GhostSurface, dirtyRect);
      using (System.Drawing.Graphics ghostGraphics = System.Drawing.Graphics.FromImage(this.Surfaces.GhostSurface))
      {
        ghostGraphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
        ghostGraphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
        if (this.IsOutline)
        {
          ghostGraphics.DrawPolygon(new System.Drawing.Pen(this.CurrentBrush, 5), points );
        }
        else
        {
          ghostGraphics.FillPolygon(this.CurrentBrush, points);
        }
      }

      this.previousRect = this.currentRect;
      // The undo area is the bounds grown by 28 on each side. For example, (0,0,25,43) becomes
      // (-28,-28,81,99).
      base.UpdateUndoRect(new System.Drawing.Rectangle(this.currentRect.X-28, this.currentRect.Y-28, this.currentRect.Width+56, this.currentRect.Height+56));
      base.NotifyDirty(ref dirtyRect);
    }
  }
}
