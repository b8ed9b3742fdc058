/*
 * Previews a straight line from the anchor point to the mouse on the ghost surface while either
 * button is held, then moves the ghost layer into the annotation when the button is released. Both
 * button-down handlers redraw only when the mouse position or a button state has changed since the
 * last event, and both go through DrawLine. With the right button held, DrawLine snaps the line to
 * horizontal or vertical. On release, the dirty rectangle over the anchor, previous and current
 * positions is recomputed and passed to PersistGhostLayerToAnnotation.
 */
namespace garviNo.Desktop.Annotation
{
  public class LineDrawable : DrawableBase
  {
    public LineDrawable(IAnnotationUndoManager undoManager, DrawingSurfaces surfaces) : base(undoManager, surfaces) { }
 
    /// <summary>
    /// Either button previews the line before it is committed, so ghosts are drawn while either one
    /// is down.
    /// </summary>
    public override bool DrawsGhosts(bool whenLeftButtonDown, bool whenRightButtonDown)
    {
      return whenLeftButtonDown || whenRightButtonDown;
    }

    protected override bool LButtonDownDraw(ref System.Drawing.Rectangle dirtyRect, ref bool hasGhosts)
    {
      // The result is always false, so the changed area reaches the caller only through dirtyRect
      // and hasGhosts, which DrawLine sets.
      if (PreviousMousePosition.X != MousePosition.X || PreviousMousePosition.Y != MousePosition.Y ||
        RButtonDown != WasRButtonDown || LButtonDown != WasLButtonDown)
      {
        DrawLine(ref dirtyRect, ref hasGhosts);
      }
      return false;
    }

    protected override bool RButtonDownDraw(ref System.Drawing.Rectangle dirtyRect, ref bool hasGhosts)
    {
      if (PreviousMousePosition.X != MousePosition.X || PreviousMousePosition.Y != MousePosition.Y ||
        RButtonDown != WasRButtonDown || LButtonDown != WasLButtonDown)
      {
        DrawLine(ref dirtyRect, ref hasGhosts);
      }
      return false;
    }

    protected override bool OnLButtonUp(ref System.Drawing.Rectangle dirtyRect)
    {
      base.OnLButtonUp(ref dirtyRect);

      // The previous position is included along with the current one, so the rectangle also covers
      // pixels of the last preview.
      System.Drawing.Rectangle rect = GetDirtyRectangle( AnchorPosition, PreviousMousePosition, MousePosition, 2 * (int)CurrentPen.Width );
      PersistGhostLayerToAnnotation(ref rect);

      dirtyRect.X = rect.X;
      dirtyRect.Y = rect.Y;
      dirtyRect.Width = rect.Width;
      dirtyRect.Height = rect.Height;

      // A change is reported only when the rectangle has a positive area.
      return dirtyRect.Width > 0 && dirtyRect.Height > 0;
    }

    protected override bool OnRButtonUp(ref System.Drawing.Rectangle dirtyRect)
    {
      base.OnRButtonUp(ref dirtyRect);

      bool hasDirty = false;
      // If the left button is still held, releasing the right button commits nothing, and the drag
      // carries on until the left button is released.
      if (!LButtonDown)
      {
        System.Drawing.Rectangle rect = GetDirtyRectangle(AnchorPosition, PreviousMousePosition, MousePosition, 2 * (int)CurrentPen.Width);
        PersistGhostLayerToAnnotation(ref rect);

        dirtyRect.X = rect.X;
        dirtyRect.Y = rect.Y;
        dirtyRect.Width = rect.Width;
        dirtyRect.Height = rect.Height;

        hasDirty = dirtyRect.Width > 0 && dirtyRect.Height > 0;
      }

      return hasDirty;
    }

    private void DrawLine(ref System.Drawing.Rectangle dirtyRect, ref bool hasGhosts)
    {
      // The slope angle picks the axis. Anchor (0,0) and mouse (10,20) give atan(2) ≈ 63.4°, which
      // is at least 45, so the mouse becomes (0,20). Mouse (20,10) gives about 26.6°, so the mouse
      // becomes (20,0).
      if (RButtonDown)
      {
        float x0 = AnchorPosition.X, y0 = AnchorPosition.Y;
        float x = MousePosition.X, y = MousePosition.Y;
        // Nudging x avoids dividing by zero on a purely vertical drag. The tiny denominator drives
        // the angle toward ±90°, so the vertical branch is taken.
        if (x0 == x)
        {
          x = x + 0.000001f;
        }
        double tan = System.Math.Atan((y - y0) / (x - x0));
        double theta = tan * 180 / System.Math.PI;
        if (System.Math.Abs(theta) >= 45) //Draw vertical line
        {
          // MousePosition itself is overwritten, so the dirty rectangle and the commit on button
          // up both use the snapped point.
          MousePosition = new System.Drawing.Point(AnchorPosition.X, MousePosition.Y);
        }
        else //Draw horizontal line
        {
          MousePosition = new System.Drawing.Point(MousePosition.X, AnchorPosition.Y);
        }
      }
      // The rectangle spans the anchor and both the previous and new mouse positions, so clearing
      // it erases the old preview line as well as making room for the new one.
      dirtyRect = GetDirtyRectangle( AnchorPosition, PreviousMousePosition, MousePosition, 2 * (int)CurrentPen.Width );
      hasGhosts = true;
      ClearBitmap( Surfaces.GhostSurface, dirtyRect );
      using (System.Drawing.Graphics ghostGraphics = System.Drawing.Graphics.FromImage( Surfaces.GhostSurface ))
      {
        ghostGraphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
        ghostGraphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
        ghostGraphics.DrawLine( CurrentPen, AnchorPosition.X, AnchorPosition.Y, MousePosition.X, MousePosition.Y );
      }
    }
    
  }
}
