using garviNo.Desktop.Annotation;

namespace garviNo.Desktop
{
    /// <summary>
    /// The Desktop program's annotation manager: annotating is allowed while its overlay window is
    /// open, so pointer input is drawn by the drawing thread.
    /// </summary>
    public class DesktopAnnotationManager : AnnotationManager
    {
        protected override bool IsEnabled
        {
            get { return ActiveAnnotationWindow != null; }
        }
    }
}
