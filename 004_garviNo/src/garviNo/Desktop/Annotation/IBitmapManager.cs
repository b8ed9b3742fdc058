/*
 * Declares getting a shared Bitmap by resource name and releasing it by that same name.
 */
namespace garviNo.Desktop.Annotation
{
    using System.Drawing;
    using Cornerstone.Configuration;

    public interface IBitmapManager
    {
        Bitmap GetSharedBitmapResource(string resourceName);
        void ReleaseSharedBitmapResource(string resourceName);
    }
}
