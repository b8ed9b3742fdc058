/*
 * Implements a freehand pen and a right-button straight line. A left drag draws one segment per
 * event, from the previous to the current mouse position. In Presenter mode with smoothing on,
 * those segments go to the ghost surface and the points are collected; otherwise they are drawn
 * straight onto the annotation surface. A right drag previews a single line from the anchor with
 * GhostPen, which is persisted to the annotation on release. downDirtyRect builds up the union of
 * segment rectangles over one left stroke, and the annotation manager is resolved lazily from the
 * application container.
 */
namespace garviNo.Desktop.Annotation
{
  public class PenDrawable : DrawableBase
  {
    /// <summary>
    /// Holds the points of the current left stroke. The list is reset on each Presenter-mode left
    /// press and appended to only while drawing to the ghost surface.
    /// </summary>
    private System.Collections.Generic.List<System.Drawing.PointF> downRawPoints = new System.Collections.Generic.List<System.Drawing.PointF>();
    /// <summary>
    /// These Graphics objects are created once over the two surfaces in the constructor and
    /// released in Dispose.
    /// </summary>
    private System.Drawing.Graphics ghostSurfaceGraphics;
    private System.Drawing.Graphics annotationSurfaceGraphics;
    
    private System.Drawing.SolidBrush pointBrush;
    private System.Drawing.Rectangle downDirtyRect;
    /// <summary>
    /// Set on a Presenter-mode left press. When ghost drawing is active it is required before
    /// LButtonDownDraw draws anything, and OnRButtonDown uses it to end the left stroke first.
    /// </summary>
    private bool isLeftDrawing;
    private IAnnotationManager annotationManager;

    public PenDrawable(IAnnotationUndoManager undoManager, DrawingSurfaces surfaces) : base(undoManager, surfaces)
    {
      this.ApplySplineSmoothing = true;
      this.ghostSurfaceGraphics = System.Drawing.Graphics.FromImage(this.Surfaces.GhostSurface);
      this.annotationSurfaceGraphics = System.Drawing.Graphics.FromImage(this.Surfaces.AnnotationSurface);
      this.annotationSurfaceGraphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
    }

    /// <summary>
    /// When true, apply spline smoothing to dowh point paths.
    /// </summary>
    public bool ApplySplineSmoothing { get; set; }

    public override bool DrawsGhosts( bool whenLeftButtonDown, bool whenRightButtonDown )
    {
      // Left-button ghosts appear only in Presenter mode; in any other mode, left strokes go
      // directly to the annotation surface.
      return (this.AnnotationManager.CurrentMultiUserMode == Lightwave.Core.MultiUserMode.Presenter && whenLeftButtonDown) || whenRightButtonDown;
    }

    private IAnnotationManager AnnotationManager
    {
      get
      {
        // The manager is resolved on first access and then cached for later calls.
        if ( this.annotationManager == null )
        {
          this.annotationManager = garviNo.Cornerstone.Configuration.ApplicationContainer.Instance.ResolveConcrete<IAnnotationManager>();
        }
        return this.annotationManager;
      }
    }

    protected override void OnLButtonDown( ref System.Drawing.Rectangle dirtyRect )
    {
      base.OnLButtonDown( ref dirtyRect );
      
      if (this.AnnotationManager.CurrentMultiUserMode == Lightwave.Core.MultiUserMode.Presenter)
      {
        this.isLeftDrawing = true;
        this.AnchorPosition = this.MousePosition;
        // An empty rectangle has Width 0, which LButtonDownDraw treats as the start of a new
        // union.
        this.downDirtyRect = System.Drawing.Rectangle.Empty;
        this.downRawPoints.Clear();
        this.downRawPoints.Add( this.MousePosition );
      }
    }

    protected override void OnRButtonDown( ref System.Drawing.Rectangle dirtyRect )
    {
      base.OnRButtonDown(ref dirtyRect);
      // This scenario is to handle when this drawable emits only for 
      // the right button and the user starts drawing with the left button. 
      // Since this drawable is the same for faded lines, (but should persist), 
      // we get the left button down event, but any subsequent right button down
      // and change the previous mouse position. This snaps the line together. By
      // adding this one line, the two drawings remain apart.
      if (this.isLeftDrawing)
      {
        this.OnLButtonUp(ref dirtyRect);
      }
      // Setting both the previous and anchor positions to the press point makes the right-button
      // line start here rather than at the last left-button point.
      System.Drawing.Point currentPosition = this.MousePosition;
      this.PreviousMousePosition = currentPosition;
      this.AnchorPosition = currentPosition;
    }

    protected override bool LButtonDownDraw(ref System.Drawing.Rectangle dirtyRect, ref bool hasGhosts)
    {
      bool fAllowDraw = this.ApplySplineSmoothing && this.AnnotationManager.CurrentMultiUserMode == Lightwave.Core.MultiUserMode.Presenter;
      // Drawing happens when a Presenter stroke has started or when ghost drawing is off. When
      // ghost drawing is on but no left press has been seen, nothing is drawn and false is
      // returned.
      if ( this.isLeftDrawing || !fAllowDraw)
      {
        bool hasDirty = base.LButtonDownDraw(ref dirtyRect, ref hasGhosts);

        if ( this.PreviousMousePosition.X != this.MousePosition.X ||
            this.PreviousMousePosition.Y != this.MousePosition.Y )
        {
          dirtyRect = base.GetDirtyRectangle(this.PreviousMousePosition, this.MousePosition, 2 * (int)this.CurrentPen.Width);
          // hasGhosts is true only when the segment went to the ghost surface rather than to the
          // annotation surface.
          hasGhosts = fAllowDraw;

          System.Drawing.Bitmap bitmap = (fAllowDraw) ? this.Surfaces.GhostSurface : this.Surfaces.AnnotationSurface;
          using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap))
          {
            graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            graphics.DrawLine(this.CurrentPen, this.PreviousMousePosition.X, this.PreviousMousePosition.Y, this.MousePosition.X, this.MousePosition.Y);
          }

          if (fAllowDraw)
          {
            this.downRawPoints.Add(this.MousePosition);
          }
          hasDirty = true;

          // A width of 0 means this is the stroke's first segment, so its rectangle seeds the
          // union and later segments expand it.
          if ( this.downDirtyRect.Width == 0 )
          {
            this.downDirtyRect = dirtyRect;
          }
          else
          {
            this.downDirtyRect = AnnotationUtility.ExpandRect(this.downDirtyRect, dirtyRect);
          }
        }
        return hasDirty;
      }
      else
      {
        return false;
      }
    }

    protected override bool RButtonDownDraw(ref System.Drawing.Rectangle dirtyRect, ref bool hasGhosts)
    {
      bool hasDirty = base.RButtonDownDraw(ref dirtyRect, ref hasGhosts);

      if ( this.PreviousMousePosition.X != this.MousePosition.X || this.PreviousMousePosition.Y != this.MousePosition.Y )
      {
        // Unlike left strokes, the margin here is a fixed 34 rather than one based on the pen
        // width, and the area covers the anchor so the old preview can be cleared.
        dirtyRect = base.GetDirtyRectangle( this.AnchorPosition, this.PreviousMousePosition, this.MousePosition, 34 );
        hasGhosts = true;
        DrawableBase.ClearBitmap( this.Surfaces.GhostSurface, dirtyRect );

        using ( System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage( this.Surfaces.GhostSurface ) )
        {
          graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
          graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
          graphics.DrawLine( this.GhostPen, this.AnchorPosition.X, this.AnchorPosition.Y, this.MousePosition.X, this.MousePosition.Y );
        }
        hasDirty = true;
      }

      return hasDirty;
    }

    protected override bool OnRButtonUp(ref System.Drawing.Rectangle dirtyRect )
    {
      base.OnRButtonUp(ref dirtyRect);

      // The rectangle over the anchor, previous and current positions is recomputed and persisted;
      // the return value says whether it has any area.
      dirtyRect = this.GetDirtyRectangle(this.AnchorPosition, this.PreviousMousePosition, this.MousePosition, 34);
      this.PersistGhostLayerToAnnotation(ref dirtyRect);

      return dirtyRect.Width > 0 && dirtyRect.Height > 0;
    }

    public override void Dispose()
    {
      if (this.ghostSurfaceGraphics != null)
      {
        this.ghostSurfaceGraphics.Dispose();
        this.ghostSurfaceGraphics = null;
      }
      if (this.annotationSurfaceGraphics != null)
      {
        this.annotationSurfaceGraphics.Dispose();
        this.annotationSurfaceGraphics = null;
      }      
    }
  }
}
