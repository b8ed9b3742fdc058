/*
 * Orders AnnotationTool values by their integer values, so a sorted collection follows the enum's
 * numeric order.
 */
namespace Lightwave.Core
{
    public class AnnotationToolComparer :
        System.Collections.Generic.IComparer<AnnotationTool>
    {
        public int Compare(
            AnnotationTool x,
            AnnotationTool y)
        {
            return ((int) x).CompareTo((int) y);
        }
    }
}
