/*
 * Mutable struct grouping three Bitmap fields; copies of the struct share the same Bitmap
 * references.
 */
namespace garviNo.Desktop.Annotation
{
    using System.Drawing;

    public struct DrawingSurfaces
    {
        public Bitmap AnnotationSurface;
        public Bitmap HighlighterSurface;
        public Bitmap GhostSurface;
    }
}
