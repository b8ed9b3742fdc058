namespace garviNo.Desktop.Annotation
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using Cornerstone.Configuration;
    using Cornerstone.Utility;

    /// <summary>
    /// Disposable, so owners must dispose it to free its bitmaps.
    /// </summary>
    public interface IDrawingCanvas : IDisposable
    {
        // Clears the drawing surface
        void Clear();

        /// <summary>
        /// Call this method when this canvas is going to be used as a background and will have other DrawingCanvas' rendered on top of it. 
        /// </summary>
        Bitmap CreateFinalImage();

        /// <summary>
        /// Returns the current image with strikethroughs if the canvas is marked dirty, or the base image in the viewer if not. 
        /// Returns null if there is no image. 
        /// </summary>
        Bitmap GetFinalImage();

        /// <summary>
        /// Runs the action as one edit. IsInBulkEdit is true while it runs.
        /// </summary>
        void DoBulkEdit(Action action);

        bool IsInBulkEdit { get; }

        void LoadAnnotations(ICollection<IAnnotationMetaCommand> metaCommands, int origWidth, int origHeight);

        /// <summary>
        /// The original width and height let the commands be scaled to the current Size.
        /// </summary>
        void LoadAnnotations(ICollection<IAnnotationMetaCommand> metaCommands, int origWidth, int origHeight, bool shouldSort);

        Size Size { get; set; }

        /// <summary>
        /// Redraws only rect. The flags say whether the highlighter or ghost layers also need
        /// redrawing.
        /// </summary>
        void Update(Rectangle rect, bool highlighterChanged, bool hasGhosts);

        void Update();

        void UpdateAll();

        void BringToFront(GraphicalEntity entity);

        void AddEntity(GraphicalEntity entity);

        void RemoveEntity(GraphicalEntity entity);

        // used to check if specified rectangle intersects with a highlight
        bool IntersectsHighlights(Rectangle r);
    }
}
