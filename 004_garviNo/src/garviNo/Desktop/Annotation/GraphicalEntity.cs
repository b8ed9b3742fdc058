/*
 * Represents a rectangular annotation element that may hold child elements. It renders a cached
 * image of its annotation commands over optional backgrounds and lets the user move, resize, close
 * or click it with the mouse. Positions are stored relative to the parent. ComputeLayout turns
 * them into local and global rectangles for the entity, its canvas area, close button, resize grip
 * and move grip, and then recurses into the children. Draw rebuilds the composite image from the
 * stored meta commands only after a setter has marked it dirty. The host routes mouse events
 * through HandleMouseDown, HandleMouseMove and HandleMouseUp, which also recurse into children: a
 * drag begun on mouse-down is applied on each move and ended on mouse-up.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Lightwave.Core;
using Lightwave.Core.Presenters;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Utility;

namespace garviNo.Desktop.Annotation
{
    /// <summary>
    /// A node in a tree of entities: each child is drawn after its parent, hit-tested before it,
    /// and positioned relative to the parent's global position.
    /// </summary>
    public class GraphicalEntity : IDisposable
    {
        /// <summary>
        /// Resolved by whichever constructor runs first and then shared by every instance, since it
        /// is static.
        /// </summary>
        private static IMultiUserSession multiUserSession = null;
        /// <summary>
        /// Annotation commands replayed onto the drawing canvas when the composite image is
        /// rebuilt; AddMeta stores copies here, not the caller's objects.
        /// </summary>
        private IList<IAnnotationMetaCommand> metas = new List<IAnnotationMetaCommand>();
        private DrawingCanvas drawingCanvas = null;
        private Bitmap compositeImage = null;
        private Rectangle compositeImageRect = Rectangle.Empty;
        /// <summary>
        /// Starts true so the first Draw always builds the composite image; Size, AddMeta, Reset
        /// and DisposeEntity set it again.
        /// </summary>
        private bool isCompositeImageDirty = true;
        private Bitmap backgroundImage = null;
        private Rectangle backgroundImageRect = Rectangle.Empty;
        private Bitmap mouseOverBackgroundImage = null;
        private Bitmap closeButtonImage = null;
        private Rectangle closeButtonImageRect = Rectangle.Empty;
        private Bitmap resizeGripImage = null;
        private Rectangle resizeGripImageRect = Rectangle.Empty;
        /// <summary>
        /// Resolution the meta commands were recorded at, passed to the canvas so they can be
        /// scaled to the current canvas size.
        /// </summary>
        private Size originalMetasResolution = Size.Empty;
        private Point position = Point.Empty;
        private IList<GraphicalEntity> children = new List<GraphicalEntity>();
        private bool isMoving = false;
        private bool isResizing = false;
        /// <summary>
        /// Last mouse point used to compute drag deltas; moves reset it to the mouse, resizes to
        /// the grip centre.
        /// </summary>
        private Point dragAnchor = Point.Empty;
        private bool canClose = true;
        private bool canResize = true;
        private bool canMove = true;
        private int widthMarginPixels = 0;
        private int heightMarginPixels = 0;
        private int closeTopDistancePixels = 0;
        private int resizeGripBottomDistancePixels = 0;
        private int closeRightDistancePixels = 0;
        private int resizeGripRightDistancePixels = 0;
        private Rectangle drawingCanvasBounds = Rectangle.Empty;
        private Rectangle globalDrawingCanvasBounds = Rectangle.Empty;
        private Rectangle closeButtonBounds = Rectangle.Empty;
        private Rectangle resizeGripBounds = Rectangle.Empty;
        private Rectangle globalCloseButtonBounds = Rectangle.Empty;
        private Rectangle globalResizeGripBounds = Rectangle.Empty;
        private Rectangle moveGripBounds = Rectangle.Empty;
        private Rectangle globalMoveGripBounds = Rectangle.Empty;
        /// <summary>
        /// Move grip location relative to the entity's position, kept so the grip follows the
        /// entity when ComputeLayout re-places it.
        /// </summary>
        private Point moveGripLocalOffset = Point.Empty;
        private Size size = Size.Empty;
        private Size minimumSize = Size.Empty;
        /// <summary>
        /// Size at the start of the current resize step; resize deltas are added to this, not to
        /// the live size.
        /// </summary>
        private Size dragBeginSize = Size.Empty;
        private Rectangle bounds = Rectangle.Empty;
        private Rectangle globalBounds = Rectangle.Empty;
        /// <summary>
        /// Width/height ratio fixed by the first Size assignment; zero means no size has been set
        /// yet.
        /// </summary>
        private float aspectRatio = 0;
        private bool isMouseOver = false;
        /// <summary>
        /// True only between a mouse-down inside the bounds and the matching mouse-up, so a click
        /// fires only when both happen inside.
        /// </summary>
        private bool isMouseDownInside = false;
        private GraphicalEntity parent = null;

        /// <summary>
        /// Top-level constructor: loads the close and resize icons from the bitmap manager and
        /// records their full pixel areas as source rectangles for Draw.
        /// </summary>
        public GraphicalEntity()
        {
            closeButtonImage = ApplicationContainer.Instance.ResolveConcrete<IBitmapManager>().GetSharedBitmapResource("CloseIcon.png");
            resizeGripImage = ApplicationContainer.Instance.ResolveConcrete<IBitmapManager>().GetSharedBitmapResource("ResizeGripIcon.png");
            closeButtonImageRect = new Rectangle(0, 0, closeButtonImage.Width, closeButtonImage.Height);
            resizeGripImageRect = new Rectangle(0, 0, resizeGripImage.Width, resizeGripImage.Height);
            NativeCursor = SystemCursor.Normal;
            if (multiUserSession == null)
            {
                multiUserSession = ApplicationContainer.Instance.ResolveConcrete<IMultiUserSession>();
            }
        }

        /// <summary>
        /// Child constructor: unlike the parameterless one it loads no close or resize icons, so
        /// Draw paints none for such entities; attaching to the parent also turns off moving and
        /// resizing.
        /// </summary>
        public GraphicalEntity(GraphicalEntity parent)
        {
            Parent = parent;
            NativeCursor = SystemCursor.Normal;
            if (multiUserSession == null)
            {
                multiUserSession = ApplicationContainer.Instance.ResolveConcrete<IMultiUserSession>();
            }
        }

        protected uint deviceId;
        private Action<GraphicalEntity> onClicked;
        public event Action<GraphicalEntity> OnClicked { add { onClicked += value; } remove { onClicked -= value; } }

        public MultiUserRegion Region { get; set; }
        /// <summary>
        /// A stored non-zero id wins; when it is zero the getter falls back to the session
        /// presenter's device messenger id, or returns 0 if there is no presenter or messenger.
        /// </summary>
        public uint DeviceId 
        { 
            get 
            {
                uint result = 0;
                if (deviceId == 0)
                {

                    if (multiUserSession.Presenter != null && multiUserSession.Presenter.DeviceMessenger != null)
                        result = multiUserSession.Presenter.DeviceMessenger.DeviceId;
                    
                }
                else
                {
                    result = this.deviceId;
                }
                return result;
            }
            // Setting the id pushes it down the whole subtree, so every descendant reports the
            // same device.
            set
            {
                this.deviceId = value;
                foreach (GraphicalEntity entity in children)
                {
                    entity.DeviceId = value;
                }
            }
        }

        /// <summary>
        /// Sums the X offsets up the parent chain; for example a child at X 10 under a root at X
        /// 100 gives 110.
        /// </summary>
        public int GlobalPositionX
        {
            get
            {
                if (parent == null)
                {
                    return position.X;
                }
                return parent.GlobalPositionX + position.X;
            }
        }
        public int GlobalPositionY
        {
            get
            {
                if (parent == null)
                {
                    return position.Y;
                }
                return parent.GlobalPositionY + position.Y;
            }
        }

        /// <summary>
        /// Turning closing off drops the icon and clears all close-button rectangles, so
        /// ComputeLayout skips them, Draw paints nothing and HandleMouseUp's close hit test never
        /// matches.
        /// </summary>
        public bool CanClose
        {
            get { return canClose; }
            set
            {
                canClose = value;
                if (!canClose)
                {
                    closeButtonImage = null;
                    closeButtonImageRect = closeButtonBounds = globalCloseButtonBounds = Rectangle.Empty;
                }
            }
        }

        /// <summary>
        /// Reads false for any child regardless of the stored flag; setting true on a child throws,
        /// while setting false clears the grip icon and rectangles.
        /// </summary>
        public bool CanResize
        {
            get { return parent == null && canResize; }
            set
            {
                if (parent != null && value)
                    throw new ArgumentException("Only top level entities can be user-resizable");
                canResize = value;
                if (!canResize)
                {
                    resizeGripImage = null;
                    resizeGripImageRect = resizeGripBounds = globalResizeGripBounds = Rectangle.Empty;
                }
            }
        }

        /// <summary>
        /// Same rule as CanResize: only a root can be movable, and disabling it clears the move
        /// grip so dragging falls back to nothing.
        /// </summary>
        public bool CanMove
        {
            get { return parent == null && canMove; }
            set
            {
                if (parent != null && value)
                    throw new ArgumentException("Only top level entities can be user-movable");
                canMove = value;
                if (!canMove)
                {
                    moveGripBounds = globalMoveGripBounds = Rectangle.Empty;
                }
            }
        }

        public GraphicalEntity Parent
        {
            get { return parent; }
            // Detaches from the old parent before attaching to the new one. The parent field is
            // assigned before CanResize and CanMove are set to false; assigning false never
            // throws.
            set
            {
                if (parent != null)
                {
                    parent.RemoveChild(this);
                }
                parent = value;
                if (parent != null)
                {
                    parent.AddChild(this);
                    // Assigns true to the field inside AddChild's guard, so a second call for the
                    // same child neither adds a duplicate nor changes its canvas.
                    CanResize = CanMove = false;
                }
            }
        }

            //this function makes sure that the 
            //parent correctly sets child  
            //and that the child 
            //can draw on parent's 
            //DrawingCanvas surfaces
        private void AddChild(GraphicalEntity child)
        {
            if (!children.Contains(child))
            {
                // Passes the raw field, so a parent with no stored id (0) leaves the child falling
                // back to the session device id as well.
                child.DeviceId = deviceId; // entity needs to know the device to group its children to         
                children.Add(child);                  //set parent's canvas to child
                // The parent's canvas is only created in Draw, so this is null if the parent has
                // not been drawn yet.
                child.ParentCanvas = drawingCanvas;   
            }
        }

        /// <summary>
        /// Also clears the child's canvas reference, so BringToFront and DisposeEntity on a
        /// detached child no longer reach the old parent's canvas.
        /// </summary>
        private void RemoveChild(GraphicalEntity child)
        {
            if (children.Contains(child))
            {
                children.Remove(child);
                child.ParentCanvas = null;
            }
        }

        public IDrawingCanvas ParentCanvas { get; set; }

        public Size Size
        {
            get { return size; }
            // Only the first assignment fixes the aspect ratio and a minimum size of the size
            // divided by 1.2. For example, 300x200 gives a ratio of 1.5 and a minimum of 250x166.
            // Later assignments keep both.
            set
            {
                size = value;
                if (aspectRatio == 0)
                {
                    aspectRatio = (float)size.Width / size.Height;
                    minimumSize = new Size((int)(size.Width / 1.2f), (int)(size.Height / 1.2f));
                }
                ComputeLayout();
                isCompositeImageDirty = true;
            }
        }

        /// <summary>
        /// Only drops the reference; the bitmap came from the bitmap manager and is not disposed
        /// here.
        /// </summary>
        public void RemoveBackground()
        {
            if (backgroundImage != null)
            {
                backgroundImage = null;
            }
        }

        /// <summary>
        /// The source rectangle covers the whole bitmap; Draw stretches it over the entity's global
        /// bounds.
        /// </summary>
        public void SetBackground(string resourceName)
        {
            RemoveBackground();
            backgroundImage = ApplicationContainer.Instance.ResolveConcrete<IBitmapManager>().GetSharedBitmapResource(resourceName);
            backgroundImageRect = new Rectangle(0, 0, backgroundImage.Width, backgroundImage.Height);
        }

        public void RemoveMouseOverBackground()
        {
            if (mouseOverBackgroundImage != null)
            {
                mouseOverBackgroundImage = null;
            }
        }

        /// <summary>
        /// The hover image must match the normal background's pixel size, since both share one
        /// source rectangle; the check is skipped when no normal background is set.
        /// </summary>
        public void SetMouseOverBackground(string resourceName)
        {
            RemoveMouseOverBackground();
            mouseOverBackgroundImage = ApplicationContainer.Instance.ResolveConcrete<IBitmapManager>().GetSharedBitmapResource(resourceName);
            if (backgroundImage != null)
            {
                if (backgroundImage.Width != mouseOverBackgroundImage.Width || backgroundImage.Height != mouseOverBackgroundImage.Height)
                    throw new ArgumentException("Mouse over background image must be the same size as the background image");
            }
            backgroundImageRect = new Rectangle(0, 0, mouseOverBackgroundImage.Width, mouseOverBackgroundImage.Height);
        }

        /// <summary>
        /// Copies the command into a fresh AnnotationMetaCommand and numbers it by its 1-based
        /// position, so the first added gets Order 1.
        /// </summary>
        public void AddMeta(IAnnotationMetaCommand cmd)
        {
            AnnotationMetaCommand newCmd = new AnnotationMetaCommand();
            cmd.CloneTo(newCmd);
            metas.Add(newCmd);
            newCmd.Order = metas.Count;
            isCompositeImageDirty = true;
        }

        /// <summary>
        /// Clears the commands and marks the image dirty, so the next Draw produces an empty canvas
        /// image.
        /// </summary>
        public void Reset()
        {
            metas.Clear();
            isCompositeImageDirty = true;
        }


        public bool UseAutomaticWidths { get; set; }
        public bool ApplySplineSmoothing { get; set; }

        private bool isVisible = true;
        public bool IsVisible { get { return isVisible; }  set { isVisible = value; } }
        public Rectangle Bounds { get { return bounds; } }
        public Rectangle GlobalBounds { get { return globalBounds; } }

        
        /// <summary>
        /// Write-only: the rectangle's location is kept as an offset from the entity's position.
        /// Nothing happens unless the entity is currently movable.
        /// </summary>
        public Rectangle MoveGripBounds
        {
            set
            {
                if (CanMove)
                {
                    moveGripBounds = value;
                    moveGripLocalOffset = moveGripBounds.Location;
                    ComputeLayout();
                }
            }
        }
        public virtual string Name { get; set; }
        public CustomCursor EntityCursor { get; set; }

        /// <summary>
        /// Returns null outside the bounds. Inside, the first child cursor wins, then the move
        /// cursor over the move grip, then EntityCursor. The move grip is tested in local
        /// coordinates.
        /// </summary>
        public virtual CustomCursor GetCursor(int x, int y)
        {
            CustomCursor cursor = null;
            if (globalBounds.Contains(x, y))
            {
                foreach (GraphicalEntity entity in children)
                {
                    cursor = entity.GetCursor(x, y);
                    if (cursor != null)
                        break;
                }

                if (cursor == null && CanMove && !moveGripBounds.IsEmpty && moveGripBounds.Contains(x, y))
                {
                    cursor = CustomCursor.MoveCursor;
                }

                if (cursor == null && EntityCursor != null)
                {
                    cursor = EntityCursor;
                }
            }
            return cursor;
        }

        public SystemCursor NativeCursor { get; set; }

        /// <summary>
        /// Applies only when no custom cursor is shown at this point. While resizing, or over the
        /// grip area, it gives the scale cursor; over the close button it gives the wait cursor. A
        /// movable entity otherwise shows the normal cursor rather than NativeCursor.
        /// </summary>
        public virtual SystemCursor GetSystemCursor(int x, int y)
        {
            SystemCursor cursor = SystemCursor.Normal;
            if (globalBounds.Contains(x, y) && GetCursor(x, y) == null)
            {
                cursor = NativeCursor;
                if (CanMove)
                {
                    cursor = SystemCursor.Normal;
                }

                if (!isMoving)
                {
                    if (isResizing)
                    {
                        cursor = SystemCursor.ScaleNw;
                    }
                    else if (CanClose && !closeButtonBounds.IsEmpty && closeButtonBounds.Contains(x, y))
                    {
                        cursor = SystemCursor.Wait;
                    }
                    else if (CanResize && !resizeGripBounds.IsEmpty && x >= resizeGripBounds.Left && y >= resizeGripBounds.Top)
                    {
                        cursor = SystemCursor.ScaleNw;
                    }
                }
            }
            return cursor;
        }

        /// <summary>
        /// Leaving the entity also cancels a pending press, so a button released elsewhere after
        /// re-entering fires no click.
        /// </summary>
        private bool IsMouseOver
        {
            set
            {
                if (isMouseOver != value)
                {
                    isMouseOver = value;
                    if (!isMouseOver)
                    {
                        isMouseDownInside = false;
                    }
                }
            }
        }
        /// <summary>
        /// Coordinates are relative to the parent (or absolute for a root); ComputeLayout refreshes
        /// every rectangle, including all children's.
        /// </summary>
        public virtual void MoveTo(int x, int y)
        {
            position.X = x;
            position.Y = y;
            ComputeLayout();
        }
        /// <summary>
        /// Must be called with the recording resolution before drawing meta commands, otherwise
        /// they are loaded against an empty size.
        /// </summary>
        public void Commit(Size originalMetasResolution)
        {
            this.originalMetasResolution = originalMetasResolution;
        }

        public void BringToFront()
        {
            if (ParentCanvas != null)
            {
                ParentCanvas.BringToFront(this);
            }
        }

        /// <summary>
        /// Nothing is painted, children included, while the entity is hidden.
        /// </summary>
        public void Draw(Graphics targetSurface)
        {
            if (IsVisible)
            {
                if (isCompositeImageDirty)
                {
                    // The canvas is the entity minus margins on both sides; for a 200x100 entity
                    // the margins are 20 and 15, giving 160x70.
                    Size canvasSize = new Size(Size.Width - 2 * widthMarginPixels, Size.Height - 2 * heightMarginPixels);
                    // The canvas is reused and cleared when its size is unchanged and recreated
                    // when the size differs; smoothing and width options are copied only when a
                    // canvas is created.
                    if (drawingCanvas == null || drawingCanvas.Size.Width != canvasSize.Width || drawingCanvas.Size.Height != canvasSize.Height)
                    {
                        drawingCanvas = new DrawingCanvas();
                        drawingCanvas.Size = canvasSize;
                        drawingCanvas.UseAutomaticWidths = this.UseAutomaticWidths;
                        drawingCanvas.ApplySplineSmoothing = this.ApplySplineSmoothing;
                    }
                    else
                    {
                        drawingCanvas.Clear();
                    }
                    if (metas.Count > 0)
                    {
                        drawingCanvas.LoadAnnotations(metas, originalMetasResolution.Width, originalMetasResolution.Height);
                    }
                    // The previous composite is disposed before being replaced, since a new bitmap
                    // is made on every rebuild.
                    if (compositeImage != null)
                    {
                        compositeImage.Dispose();
                    }
                    compositeImage = drawingCanvas.CreateFinalImage();
                    compositeImageRect = new Rectangle(0, 0, compositeImage.Width, compositeImage.Height);
                    isCompositeImageDirty = false;
                }

                // A drag keeps the hover look even if the pointer slips outside the bounds.
                bool isHovering = isMouseOver || isMoving || isResizing;

                if (backgroundImage != null || mouseOverBackgroundImage != null)
                {
                    Bitmap bitmap = (isHovering && mouseOverBackgroundImage != null) ? mouseOverBackgroundImage : backgroundImage;
                    if (bitmap != null)
                    {
                        targetSurface.DrawImage(bitmap, globalBounds, backgroundImageRect, GraphicsUnit.Pixel);
                    }
                }

                targetSurface.DrawImage(compositeImage, globalDrawingCanvasBounds, compositeImageRect, GraphicsUnit.Pixel);

                // With a hover background the icons appear only while hovering; without one they
                // are always shown. Both icons are drawn at their local rectangles.
                if (mouseOverBackgroundImage == null || isHovering)
                {
                    if (closeButtonImage != null)
                    {
                        targetSurface.DrawImage(closeButtonImage, closeButtonBounds, closeButtonImageRect, GraphicsUnit.Pixel);
                    }
                    if (resizeGripImage != null)
                    {
                        targetSurface.DrawImage(resizeGripImage, resizeGripBounds, resizeGripImageRect, GraphicsUnit.Pixel);
                    }
                }
                // Children are painted last, so they appear on top of the parent, later children
                // above earlier ones.
                foreach (GraphicalEntity entity in children)
                {
                    entity.Draw(targetSurface);
                }
            }
        }

        /// <summary>
        /// Walks children from last to first, matching the paint order so the topmost child is
        /// found first; returns this entity when no child claims the point, or null outside the
        /// bounds.
        /// </summary>
        internal GraphicalEntity GetEntity(int x, int y)
        {
            GraphicalEntity result = null;
            if (globalBounds.Contains(x, y))
            {
                for (int i = children.Count - 1; i >= 0 && result == null; i--)
                {
                    result = children[i].GetEntity(x, y);
                }
                if (result == null)
                {
                    result = this;
                }
            }
            return result;
        }

        /// <summary>
        /// Brings the entity to the front, then picks resize if the press is in the grip area,
        /// otherwise move if there is no move grip or the press is inside it. Children are still
        /// checked even when the parent was hit.
        /// </summary>
        internal bool HandleMouseDown(int x, int y)
        {
            bool didIntersect = false;
            if (IsVisible)
            {
                if (globalBounds.Contains(x, y))
                {
                    didIntersect = true;
                    isMouseDownInside = true;
                    BringToFront();
                    isMoving = isResizing = false;
                    if (CanResize && !globalResizeGripBounds.IsEmpty && x >= globalResizeGripBounds.Left && y >= globalResizeGripBounds.Top)
                    {
                        isResizing = true;
                        dragBeginSize = size;
                    }
                    else if (CanMove && (globalMoveGripBounds.IsEmpty || (x >= globalMoveGripBounds.Left && x <= globalMoveGripBounds.Right && y >= globalMoveGripBounds.Top && y <= globalMoveGripBounds.Bottom)))
                    {
                        isMoving = true;
                    }
                    if (isMoving || isResizing)
                    {
                        dragAnchor.X = x;
                        dragAnchor.Y = y;
                    }
                }
                foreach (GraphicalEntity entity in children)
                {
                    if (entity.HandleMouseDown(x, y))
                    {
                        didIntersect = true;
                    }
                }
            }
            return didIntersect;
        }

        /// <summary>
        /// Skipped entirely while the composite is null, which is the state after DisposeEntity
        /// until the next Draw rebuilds it.
        /// </summary>
        internal bool HandleMouseUp(int x, int y)
        {
            bool didIntersect = false;
            if (IsVisible)
            {
                if (compositeImage != null)
                { // GUARD AGAINST disposed state
                    // A click needs a handler, a press that started inside, and a release inside.
                    if (onClicked != null && (isMouseDownInside && globalBounds.Contains(x, y)))
                    {
                        onClicked(this);
                        didIntersect = true;
                    }
                    isMouseDownInside = isMoving = isResizing = false;
                    // Releasing over the close button removes the entity from its parent canvas
                    // and drops its composite image.
                    if (!globalCloseButtonBounds.IsEmpty && globalCloseButtonBounds.Contains(x, y))
                    {
                        DisposeEntity();
                        didIntersect = true;
                    }
                    foreach (GraphicalEntity entity in children)
                    {
                        if (entity.HandleMouseUp(x, y))
                        {
                            didIntersect = true;
                        }
                    }
                }
            }
            return didIntersect;

        }

        /// <summary>
        /// Marks the image dirty so a later Draw rebuilds it if the entity is shown again.
        /// </summary>
        public void DisposeEntity()
        {
            if (ParentCanvas != null)
            {
                ParentCanvas.RemoveEntity(this);
            }
            compositeImage.Dispose();
            compositeImage = null;
            isCompositeImageDirty = true;
        }

        /// <summary>
        /// Returns true when a repaint is needed: the hover state changed and a hover background
        /// exists, a child reported a change, or a drag is in progress.
        /// </summary>
        internal bool HandleMouseMove(int x, int y, bool isLeftButtonDown)
        {
            bool didIntersect = false;
            if (IsVisible)
            {
                bool isMouseInside = globalBounds.Contains(x, y);
                if (isMouseInside != isMouseOver)
                {
                    IsMouseOver = isMouseInside;
                    if (mouseOverBackgroundImage != null)
                    {
                        didIntersect = true;
                    }
                }
                foreach (GraphicalEntity entity in children)
                {
                    if (entity.HandleMouseMove(x, y, isLeftButtonDown))
                    {
                        didIntersect = true;
                    }
                }
                if (isMoving || isResizing)
                {
                    didIntersect = true;
                    int deltaX = x - dragAnchor.X;
                    int deltaY = y - dragAnchor.Y;
                    // Limits for both move and resize come from the region this entity belongs to.
                    Rectangle allowedBounds = ApplicationContainer.Instance.ResolveConcrete<IAnnotationManager>().GetMultiUserRegionBounds(Region);
                    // The move is clamped so the whole entity stays inside the region. For
                    // example, with a right edge of 1000 and width 300, a new X of 800 becomes
                    // 700. Left and top are checked first, so an entity larger than the region
                    // ends up against the right or bottom edge.
                    if (isMoving)
                    {
                        // run this in the UI thread
                        ApplicationContainer.Instance.ResolveConcrete<IAnnotationManager>().ActiveAnnotationWindow.Invoke(new Action(()=>
                            {
                                int newPositionX = position.X + deltaX;
                                int newPositionY = position.Y + deltaY;
                                if (newPositionX < allowedBounds.Left)
                                {
                                    newPositionX = allowedBounds.Left;
                                }
                                if (newPositionY < allowedBounds.Top)
                                {
                                    newPositionY = allowedBounds.Top;
                                }
                                if (newPositionX + Size.Width > allowedBounds.Right)
                                {
                                    newPositionX = allowedBounds.Right - Size.Width;
                                }
                                if (newPositionY + Size.Height > allowedBounds.Bottom)
                                {
                                    newPositionY = allowedBounds.Bottom - Size.Height;
                                }
                                MoveTo(newPositionX, newPositionY);
                            }
                        ));
                                            
                        // The anchor moves to the current point, so each event applies only the
                        // delta since the previous one.
                        dragAnchor.X = x;
                        dragAnchor.Y = y;
                    }
                    else if (isResizing)
                    {
                        // The drag direction picks which side drives the resize. Angles between
                        // -3π/4 and π/4 (roughly rightward) resize by width, others by height. For
                        // example, a delta of (10, 2) gives about 0.2 rad, so width.
                        double angleToMouse = Math.Atan2(deltaY, deltaX);
                        bool isResizingWorkingOnWidth = angleToMouse < Math.PI / 4 && angleToMouse > -3 * Math.PI / 4;
                        bool resizingWillFit = true;
                        float newWidth = 0;
                        float newHeight = 0;
                        // Width mode: with a start size of 300x200, ratio 1.5 and deltaX 30, the
                        // new size is 330x220. The width is held to the minimum and the region's
                        // right edge, and the resize is dropped if the derived height would cross
                        // the bottom.
                        if (isResizingWorkingOnWidth)
                        {
                            newWidth = dragBeginSize.Width + deltaX;
                            if (newWidth < minimumSize.Width)
                            {
                                newWidth = minimumSize.Width;
                            }
                            if (position.X + newWidth > allowedBounds.Right)
                            {
                                newWidth = allowedBounds.Right - position.X;
                            }
                            newHeight = newWidth / aspectRatio;
                            if (position.Y + newHeight > allowedBounds.Bottom)
                            {
                                resizingWillFit = false;
                            }
                        }
                        else
                        {
                            // Height mode mirrors width mode: the height is clamped first, the
                            // width is derived from the aspect ratio, and the step is dropped if
                            // that width crosses the right edge.
                            newHeight = dragBeginSize.Height + deltaY;
                            if (newHeight < minimumSize.Height)
                            {
                                newHeight = minimumSize.Height;
                            }
                            if (position.Y + newHeight > allowedBounds.Bottom)
                            {
                                newHeight = allowedBounds.Bottom - position.Y;
                            }
                            newWidth = newHeight * aspectRatio;
                            if (position.X + newWidth > allowedBounds.Right)
                            {
                                resizingWillFit = false;
                            }
                        }
                        
                        // On success the new size is applied and the anchor is reset to the grip's
                        // centre in local coordinates, so the next delta is measured from there
                        // against the new start size.
                        if (resizingWillFit)
                        {
                            Size = new Size((int)newWidth, (int)newHeight);
                            dragAnchor.X = (resizeGripBounds.Left + resizeGripBounds.Right) / 2;
                            dragAnchor.Y = (resizeGripBounds.Top + resizeGripBounds.Bottom) / 2;
                            dragBeginSize = size;
                        }
                    }
                }
            }
            return didIntersect;
        }

        /// <summary>
        /// Releases only the composite bitmap; background bitmaps are just unreferenced.
        /// </summary>
        public void Dispose()
        {
            if (compositeImage != null)
            {
                compositeImage.Dispose();
                compositeImage = null;
            }
            RemoveBackground();
            RemoveMouseOverBackground();
        }

        /// <summary>
        /// Recomputes every rectangle from position and size, then recurses so children pick up the
        /// new global offsets.
        /// </summary>
        private void ComputeLayout()
        {            
            bounds = new Rectangle(position.X, position.Y, Size.Width, Size.Height);

            globalBounds = parent != null ?
                Rectangle.FromLTRB(bounds.Left + parent.GlobalPositionX, bounds.Top + parent.GlobalPositionY, bounds.Right + parent.GlobalPositionX, bounds.Bottom + parent.GlobalPositionY)
                : bounds;

            widthMarginPixels = (int)(Size.Width * 0.1f);
            heightMarginPixels = (int)(Size.Height * 0.15f);
            if (CanClose)
            {
                // For a 200x100 entity this gives a close offset of 6-2=4 from the top and 16-0=16
                // from the right, so the 16x16 button spans 168–184 across and 4–20 down.
                closeTopDistancePixels = (int)(bounds.Height * 0.065f) - (int)(bounds.Width * 0.01f);
                closeRightDistancePixels = (int)(bounds.Width * 0.08f) - (int)(bounds.Width * 0.0015f);
                closeButtonBounds = Rectangle.FromLTRB(bounds.Right - closeRightDistancePixels - 16, bounds.Top + closeTopDistancePixels, bounds.Right - closeRightDistancePixels, bounds.Top + closeTopDistancePixels + 16);
                globalCloseButtonBounds = parent != null ?
                    Rectangle.FromLTRB(closeButtonBounds.Left + parent.GlobalPositionX, closeButtonBounds.Top + parent.GlobalPositionY, closeButtonBounds.Right + parent.GlobalPositionX, closeButtonBounds.Bottom + parent.GlobalPositionY)
                    : closeButtonBounds;
            }
            if (CanResize)
            {
                // For a 200x100 entity the grip sits 12-1=11 from the bottom and 8-0=8 from the
                // right, a 16x16 square ending at 192 across and 89 down.
                resizeGripBottomDistancePixels = (int)(bounds.Height * 0.125f) - (int)(bounds.Width * 0.005f);
                resizeGripRightDistancePixels = (int)(bounds.Width * 0.04f) - (int)(bounds.Width * 0.0015f);
                resizeGripBounds = Rectangle.FromLTRB(bounds.Right - resizeGripRightDistancePixels - 16, bounds.Bottom - resizeGripBottomDistancePixels - 16, bounds.Right - resizeGripRightDistancePixels, bounds.Bottom - resizeGripBottomDistancePixels);
                globalResizeGripBounds = parent != null ?
                    Rectangle.FromLTRB(resizeGripBounds.Left + parent.GlobalPositionX, resizeGripBounds.Top + parent.GlobalPositionY, resizeGripBounds.Right + parent.GlobalPositionX, resizeGripBounds.Bottom + parent.GlobalPositionY)
                    : resizeGripBounds;
            }
            
            if (CanMove && !moveGripBounds.IsEmpty)
            {
                // The grip is rebuilt from the entity position plus the stored offset, keeping its
                // size, so it moves with the entity.
                moveGripBounds.Location = position;
                moveGripBounds.Offset(moveGripLocalOffset);
                globalMoveGripBounds = parent != null ?
                    Rectangle.FromLTRB(moveGripBounds.Left + parent.GlobalPositionX, moveGripBounds.Top + parent.GlobalPositionY, moveGripBounds.Right + parent.GlobalPositionX, moveGripBounds.Bottom + parent.GlobalPositionY)
                    : moveGripBounds;
            }
            
            drawingCanvasBounds = Rectangle.FromLTRB(bounds.Left + widthMarginPixels, bounds.Top + heightMarginPixels, bounds.Right - widthMarginPixels, bounds.Bottom - heightMarginPixels);
            globalDrawingCanvasBounds = parent != null ?
                Rectangle.FromLTRB(drawingCanvasBounds.Left + parent.GlobalPositionX, drawingCanvasBounds.Top + parent.GlobalPositionY, drawingCanvasBounds.Right + parent.GlobalPositionX, drawingCanvasBounds.Bottom + parent.GlobalPositionY)
                : drawingCanvasBounds;
            foreach (GraphicalEntity entity in children)
            {
                entity.ComputeLayout();
            }
        }           
    }
}
