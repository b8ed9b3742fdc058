/*
 * Exposes one read-write slot for the currently selected annotation tool.
 */
using Lightwave.Core.AnnotationTools;

namespace Lightwave.Core.AnnotationTools
{
    public interface IAnnotationToolManager
    {
        AnnotationToolBase CurrentTool { get; set; }
    }
}
