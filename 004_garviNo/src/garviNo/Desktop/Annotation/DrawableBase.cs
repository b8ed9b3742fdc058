/*
 * Base class for annotation tools: it turns a stream of mouse samples into calls to virtual hooks
 * that subclasses override, and records one undo snapshot for each stroke. Call Draw once per
 * sample. It compares the button states with those from the previous call to detect presses and
 * releases. On a press it copies the annotation surface, and the highlighter surface if the tool
 * affects that layer. As the mouse moves it grows an undo rectangle, and on release it hands the
 * pre-press pixels inside that rectangle, plus an apron, to the undo manager. It also owns the
 * tool's pen and brush and provides helpers for clearing regions, merging the ghost layer and
 * computing clamped dirty rectangles.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using garviNo.Cornerstone.Utility;

namespace garviNo.Desktop.Annotation {
    public abstract class DrawableBase : IDisposable {
        /// <summary>
        /// Optional pen for ghost drawing; when it is null, GhostPen falls back to CurrentPen.
        /// </summary>
        Pen ghostPen;

        internal Pen CurrentPen { get; private set; }
        internal Brush CurrentBrush { get; private set; }

        protected Brush ClearBrush { get; private set; }

        private IAnnotationUndoManager undoManager;
        /// <summary>
        /// Set by InitUndo so that a second press during the same session (right pressed while left
        /// is held) does not take a fresh snapshot.
        /// </summary>
        private bool undoStarted = false;
        /// <summary>
        /// Accumulates the hook results since the press; a release pushes an undo item only if some
        /// hook reported drawing.
        /// </summary>
        private bool drewAnySinceUndo = false;
        /// <summary>
        /// Bounding box of the mouse positions since the press, in surface pixels; it starts as a
        /// zero-size rectangle at the press point.
        /// </summary>
        protected Rectangle undoRect;

        protected DrawableBase(IAnnotationUndoManager undoManager, DrawingSurfaces surfaces) {
            this.Surfaces = surfaces;
            ClearBrush = new SolidBrush(Color.FromArgb(0,0,0,0));
            this.undoManager = undoManager;
        }

        protected bool LButtonDown { get; private set; }
        protected bool RButtonDown { get; private set; }
        protected Point MousePosition { get; set; }
        protected Point PreviousMousePosition { get; set; }
        protected Point AnchorPosition { get; set; }
        protected bool WasLButtonDown { get; private set; }
        protected bool WasRButtonDown { get; private set; }

        protected Bitmap OriginalAnnotationSurface { get; private set; }
        protected Bitmap OriginalHighlighterSurface { get; private set; }

        /// <summary>
        /// Subclasses report whether they draw to the ghost layer for the given button states; the
        /// base tool reports false.
        /// </summary>
        public virtual bool DrawsGhosts(bool whenLeftButtonDown, bool whenRightButtonDown) {
            return false;
        }

        /// <summary>
        /// When true, InitUndo also snapshots the highlighter surface and each undo item carries a
        /// highlighter bitmap.
        /// </summary>
        public virtual bool AffectsHighlightLayer {
            get {
                return false;
            }
        }

        /// <summary>
        /// When false, Draw ignores the right button completely and only the left-button branch
        /// runs.
        /// </summary>
        protected virtual bool HasRButtonCapability {
            get {
                return true;
            }
        }

        protected Pen GhostPen {
            get {
                return ghostPen == null ? CurrentPen : ghostPen;
            }
        }
        public DrawingSurfaces Surfaces {
            get;
            private set;
        }

        /// <summary>
        /// Returns whether a tool hook reported drawing during this call; dirtyRect and hasGhosts
        /// pass straight through to the hooks, which update them.
        /// </summary>
        public bool Draw(Point mousePosition, bool lButtonDown, bool rButtonDown, ref Rectangle dirtyRect, ref bool hasGhosts) {
            bool hasToolLogic = false;
            MousePosition = mousePosition;
            LButtonDown = lButtonDown;
            RButtonDown = rButtonDown;

            // The right button is checked first, so while it is held or has just been released,
            // left-button presses and releases are not handled in the same call.
            if (this.HasRButtonCapability) {
                if (RButtonDown) {
                    if (!WasRButtonDown) {
                        OnRButtonDown(ref dirtyRect);
                        // If left is already held, the session begun by the left press continues,
                        // keeping its snapshot and anchor.
                        if (!LButtonDown) {
                            InitUndo();
                            Point pt = MousePosition;
                            this.PreviousMousePosition = pt;
                            this.AnchorPosition = pt;
                        }
                    }
                    UpdateUndoRect();
                    hasToolLogic = RButtonDownDraw(ref dirtyRect, ref hasGhosts);
                    drewAnySinceUndo |= hasToolLogic;
                } else if (!RButtonDown && WasRButtonDown) {
                    hasToolLogic |= OnRButtonUp(ref dirtyRect);
                    drewAnySinceUndo |= hasToolLogic;
                    // Right was released while left is still down, so left drawing continues in
                    // the same call and the stroke stays open. The dirty area from OnRButtonUp is
                    // unioned with the area from LButtonDownDraw. For example, (10,10,20,20) and
                    // (50,50,5,5) give (10,10,45,45).
                    if (LButtonDown) {
                        UpdateUndoRect();
                        Rectangle dirtyTemp = dirtyRect;
                        hasToolLogic = LButtonDownDraw(ref dirtyRect, ref hasGhosts);
                        dirtyRect = Rectangle.FromLTRB(Math.Min(dirtyRect.X, dirtyTemp.X), Math.Min(dirtyRect.Y, dirtyTemp.Y), Math.Max(dirtyRect.Right, dirtyTemp.Right), Math.Max(dirtyRect.Bottom, dirtyTemp.Bottom));
                        drewAnySinceUndo |= hasToolLogic;
                    } else {
                        // Both buttons are up now, which ends the session and pushes the undo
                        // item.
                        AddToUndoStack();
                    }
                } else if (LButtonDown) {
                    if (!WasLButtonDown) {
                        OnLButtonDown(ref dirtyRect);
                        InitUndo();
                        Point pt = MousePosition;
                        this.PreviousMousePosition = pt;
                        this.AnchorPosition = pt;
                    }
                    UpdateUndoRect();
                    hasToolLogic = LButtonDownDraw(ref dirtyRect, ref hasGhosts);
                    drewAnySinceUndo |= hasToolLogic;
                } else if (!LButtonDown && WasLButtonDown) {
                    hasToolLogic |= OnLButtonUp(ref dirtyRect);
                    drewAnySinceUndo |= hasToolLogic;
                    AddToUndoStack();
                }
            } else {
                if (LButtonDown) {
                    if (!WasLButtonDown) {
                        OnLButtonDown(ref dirtyRect);
                        InitUndo();
                        Point pt = MousePosition;
                        this.PreviousMousePosition = pt;
                        this.AnchorPosition = pt;
                    }
                    UpdateUndoRect();
                    hasToolLogic = LButtonDownDraw(ref dirtyRect, ref hasGhosts);
                    drewAnySinceUndo |= hasToolLogic;
                } else if (!LButtonDown && WasLButtonDown) {
                    hasToolLogic |= OnLButtonUp(ref dirtyRect);
                    drewAnySinceUndo |= hasToolLogic;
                    AddToUndoStack();
                }
            }
            // These are saved last so the next call can detect edges; during the hooks
            // PreviousMousePosition still holds the prior sample, or the current point on a press.
            WasLButtonDown = LButtonDown;
            WasRButtonDown = RButtonDown;
            this.PreviousMousePosition = MousePosition;
            return hasToolLogic;
        }
        /// <summary>
        /// Snapshots the full surfaces in premultiplied 32-bit ARGB, disposing any snapshot left
        /// from the previous session; the undoStarted guard makes repeat calls within a session do
        /// nothing.
        /// </summary>
        private void InitUndo() {
            if (!undoStarted) {
                undoRect = new Rectangle(MousePosition, Size.Empty);
                if (OriginalAnnotationSurface != null) {
                    OriginalAnnotationSurface.Dispose();
                }
                if (OriginalHighlighterSurface != null) {
                    OriginalHighlighterSurface.Dispose();
                }
                OriginalAnnotationSurface = Surfaces.AnnotationSurface.Clone(new Rectangle(0, 0, Surfaces.AnnotationSurface.Width, Surfaces.AnnotationSurface.Height), System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                if (AffectsHighlightLayer) {
                    OriginalHighlighterSurface = Surfaces.HighlighterSurface.Clone(new Rectangle(0, 0, Surfaces.HighlighterSurface.Width, Surfaces.HighlighterSurface.Height), System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                }
                undoStarted = true;
                drewAnySinceUndo = false;
            }
        }
        private void UpdateUndoRect() {
            // Extends the box to include the current point. For example, (100,100,0,0) and the
            // mouse at (80,130) give LTRB (80,100,100,130), which is (80,100,20,30).
            undoRect = Rectangle.FromLTRB(Math.Min(undoRect.X, MousePosition.X), Math.Min(undoRect.Y, MousePosition.Y), Math.Max(undoRect.Right, MousePosition.X), Math.Max(undoRect.Bottom, MousePosition.Y));
        }
        /// <summary>
        /// Replaces the box outright; Draw still extends it by later mouse positions, because
        /// UpdateUndoRect() runs before each draw hook.
        /// </summary>
        protected void UpdateUndoRect(Rectangle rect) {
            undoRect = rect;
        }
        protected virtual int UndoApronSize {
            get { 
                // The int cast applies to Width before the doubling. A width of 3.7 gives 3*2=6,
                // which is raised to 10; a width of 8 gives 16; with no pen the result is 10.
                int radius = CurrentPen != null ? (int)CurrentPen.Width * 2 : 10;
                if (radius < 10) {
                    radius = 10;
                }
                return radius;
            }
        }
        /// <summary>
        /// Hook that lets a subclass reject an undo item before it is pushed.
        /// </summary>
        protected virtual bool IsUndoValid(UndoItem undo) {
            return true;
        }
        private void AddToUndoStack() {
            // Short-circuit evaluation means the snapshot is only read when something was drawn; a
            // box whose origin lies past the surface produces no item.
            if (drewAnySinceUndo && undoRect.X <= OriginalAnnotationSurface.Width && undoRect.Y <= OriginalAnnotationSurface.Height) {
                // The apron covers stroke pixels that extend beyond the sampled points. For
                // example, (80,100,20,30) with an apron of 10 becomes (70,90,40,50), which is then
                // limited by ClampToSurface against the surface size before cloning.
                undoRect.Inflate(UndoApronSize, UndoApronSize);
                AnnotationUtility.ClampToSurface(ref undoRect, Surfaces.AnnotationSurface.Size);
                UndoItem us = new UndoItem();
                // The crop comes from the press-time snapshot rather than the live surface, so the
                // item holds the pixels as they were before the stroke.
                us.AnnotationBitmap = OriginalAnnotationSurface.Clone(undoRect, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                if (AffectsHighlightLayer) {
                    us.HighlighterBitmap = OriginalHighlighterSurface.Clone(undoRect, PixelFormat.Format32bppPArgb);
                }
                us.Location = undoRect.Location;
                if (undoManager != null && IsUndoValid(us)) {
                    undoManager.AddToUndoStack(us);
                }
            }
            // Reset even when no item was pushed, so the next press takes a new snapshot.
            undoStarted = false;
            drewAnySinceUndo = false;
        }

        protected virtual void OnLButtonDown(ref Rectangle dirtyRect) { }
        protected virtual void OnRButtonDown(ref Rectangle dirtyRect) { }
        protected virtual bool LButtonDownDraw(ref Rectangle dirtyRect, ref bool hasGhosts) { return false; }
        protected virtual bool RButtonDownDraw(ref Rectangle dirtyRect, ref bool hasGhosts) { return false; }
        protected virtual bool OnRButtonUp(ref Rectangle dirtyRect) { return false; }
        protected virtual bool OnLButtonUp(ref Rectangle dirtyRect) { return false; }

        /// <summary>
        /// The tool takes ownership of the pen; the pen set before it is disposed.
        /// </summary>
        public void SetPen(Pen pen) {
            if (CurrentPen != null) {
                CurrentPen.Dispose();
            }
            CurrentPen = pen;
        }
        public void SetBrush(Brush brush) {
            if(CurrentBrush != null) {
                CurrentBrush.Dispose();
            }
            CurrentBrush = brush;
        }
        /// <summary>
        /// Same ownership rule as SetPen, applied to the ghost pen.
        /// </summary>
        public void SetGhostPen(Pen pen) {
            if (ghostPen != null) {
                ghostPen.Dispose();
            }
            ghostPen = pen;
        }

        /// <summary>
        /// Swaps in new surfaces; snapshots already taken for an open session are left as they are.
        /// </summary>
        public void UpdateSurfaces(DrawingSurfaces surfaces) {
            this.Surfaces = surfaces;
        }

        /// <summary>
        /// Disposes the pen, the brush and both snapshots, and nulls them.
        /// </summary>
        public virtual void Dispose() {
            if (CurrentPen != null) {
                CurrentPen.Dispose();
                CurrentPen = null;
            }
            if(CurrentBrush != null) {
                CurrentBrush.Dispose();
                CurrentBrush = null;
            }
            if (OriginalAnnotationSurface != null) {
                OriginalAnnotationSurface.Dispose();
                OriginalAnnotationSurface = null;
            }
            if (OriginalHighlighterSurface != null) {
                OriginalHighlighterSurface.Dispose();
                OriginalHighlighterSurface = null;
            }
        }

        /// <summary>
        /// Clears the given area of the given bitmap
        /// </summary>
        public static unsafe void ClearBitmap(Bitmap bitmap, Rectangle rect) {
            // A zero or negative size means there is nothing to clear.
            if (rect.Height <= 0 || rect.Width <= 0) {
                return;
            }
            // SourceCopy makes the transparent fill replace the pixels; with the default blending
            // an alpha-0 colour would leave them unchanged.
            if (Platform.isWindows) {
                using (Brush clearBrush = new SolidBrush(Color.FromArgb(0, 0, 0, 0)))
                using (var graphics = Graphics.FromImage(bitmap)) {
                    graphics.CompositingMode = CompositingMode.SourceCopy;
                    graphics.FillRectangle(clearBrush, rect);
                }
            } else {
                // Only the rectangle is locked, so Scan0 points at its top-left pixel and each
                // pixel is written as a zero 32-bit word.
                var data = bitmap.LockBits(rect, System.Drawing.Imaging.ImageLockMode.WriteOnly,
                                 System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                try {
                    uint* ptr = (uint*)data.Scan0;
                    // Stride is measured in bytes, so dividing by 4 gives the row pitch in pixels.
                    // For example, a stride of 400 gives 100 pixels per row, so row 3 of a
                    // rectangle 20 pixels wide clears indices 300 to 319.
                    int stride = data.Stride / 4;
                    for (int y = 0; y < rect.Height; ++y) {
                        int start = (y * stride);
                        int end = start + rect.Width;
                        for (int i = start; i < end; ++i) {
                            *((int*)ptr + i) = 0;
                        }
                    }
                } finally {
                    // Unlocking in finally releases the lock even if a write throws.
                    bitmap.UnlockBits(data);
                }
            }
        }

        /// <summary>
        /// Draws the ghost pixels inside dirtyRect onto the annotation surface with the default
        /// blending, then clears that area of the ghost layer so it is not drawn twice.
        /// </summary>
        protected void PersistGhostLayerToAnnotation(ref Rectangle dirtyRect) {
            using (Graphics g = Graphics.FromImage(Surfaces.AnnotationSurface)) {
                g.DrawImage(Surfaces.GhostSurface, dirtyRect, dirtyRect, GraphicsUnit.Pixel);
            }
            ClearBitmap(Surfaces.GhostSurface, dirtyRect);
        }

        /// <summary>
        /// Bounding box of two points, padded by adjustment. For example, (10,20) and (5,40) with
        /// an adjustment of 3 give X=2, Y=17, right=13, bottom=43, which is (2,17,11,26).
        /// </summary>
        protected Rectangle GetDirtyRectangle(Point previousToolPos, Point mousePosition, int adjustment) {
            Rectangle rect = new Rectangle();
            rect.X = (mousePosition.X >= previousToolPos.X ? previousToolPos.X : mousePosition.X) - adjustment;
            rect.Y = (mousePosition.Y >= previousToolPos.Y ? previousToolPos.Y : mousePosition.Y) - adjustment;
            int right = (mousePosition.X <= previousToolPos.X ? previousToolPos.X : mousePosition.X) + adjustment;
            int bottom = (mousePosition.Y <= previousToolPos.Y ? previousToolPos.Y : mousePosition.Y) + adjustment;
            rect.Width = right - rect.X;
            rect.Height = bottom - rect.Y;

            // Only the origin moves here; the width and height keep the values computed above.
            if (rect.X < 0) { rect.X = 0; }
            if (rect.Y < 0) { rect.Y = 0; }

            // An overrun past Width-1 is trimmed so that the right edge equals the surface width.
            if (rect.Right > Surfaces.AnnotationSurface.Width - 1) {
                rect.Width = Surfaces.AnnotationSurface.Width - rect.X;
            }
            if (rect.Bottom > Surfaces.AnnotationSurface.Height - 1) {
                rect.Height = Surfaces.AnnotationSurface.Height - rect.Y;
            }
            return rect;
        }

        /// <summary>
        /// Bounding box of the anchor, previous and current points, padded by adjustment on every
        /// side. For example, anchor (50,50), previous (60,40) and mouse (55,70) with an adjustment
        /// of 2 give (48,38,14,34).
        /// </summary>
        protected Rectangle GetDirtyRectangle(Point anchorPos, Point previousToolPos, Point mousePosition, int adjustment) {
            Rectangle rect = new Rectangle();

            int X = anchorPos.X;
            int Y = anchorPos.Y;
            int RIGHT = anchorPos.X;
            int BOTTOM = anchorPos.Y;

            if (previousToolPos.X < X) { X = previousToolPos.X; }
            if (mousePosition.X < X) { X = mousePosition.X; }
            if (previousToolPos.Y < Y) { Y = previousToolPos.Y; }
            if (mousePosition.Y < Y) { Y = mousePosition.Y; }

            if (previousToolPos.X > RIGHT) { RIGHT = previousToolPos.X; }
            if (mousePosition.X > RIGHT) { RIGHT = mousePosition.X; }
            if (previousToolPos.Y > BOTTOM) { BOTTOM = previousToolPos.Y; }
            if (mousePosition.Y > BOTTOM) { BOTTOM = mousePosition.Y; }

            rect.X = X - adjustment;
            rect.Y = Y - adjustment;
            rect.Width = RIGHT - X + (2 * adjustment);
            rect.Height = BOTTOM - Y + (2 * adjustment);

            if (rect.X < 0) { rect.X = 0; }
            if (rect.Y < 0) { rect.Y = 0; }

            // In this overload the right and bottom edges are trimmed to Width-1 and Height-1.
            if (rect.Right > Surfaces.AnnotationSurface.Width - 1) {
                rect.Width = Surfaces.AnnotationSurface.Width - 1 - rect.X;
            }
            if (rect.Bottom > Surfaces.AnnotationSurface.Height - 1) {
                rect.Height = Surfaces.AnnotationSurface.Height - 1 - rect.Y;
            }
            return rect;
        }

        /// <summary>
        /// Unions the current and previous rectangles with padding; when previousRect is empty the
        /// current one is used without padding. Either result is then passed to ClampToSurface.
        /// </summary>
        protected Rectangle GetDirtyRectangle(Rectangle currentRect, Rectangle previousRect, int adjustment) {
            Rectangle finalRect = new Rectangle();
            if (previousRect.IsEmpty) {
                finalRect = currentRect;
            } else {
                finalRect = Rectangle.FromLTRB(Math.Min(currentRect.X, previousRect.X) - adjustment,
                                           Math.Min(currentRect.Y, previousRect.Y) - adjustment,
                                           Math.Max(currentRect.Right, previousRect.Right) + adjustment,
                                           Math.Max(currentRect.Bottom, previousRect.Bottom) + adjustment);
            }
            AnnotationUtility.ClampToSurface(ref finalRect, Surfaces.AnnotationSurface.Size);
            return finalRect;
        }
    }
}
