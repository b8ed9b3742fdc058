/*
 * Equates AnnotationTool values with ==, hashes each by its integer value, and fits
 * AnnotationToolDictionary's comparer constructor.
 */
namespace Lightwave.Core
{
    public class AnnotationToolEqualityComparer :
        System.Collections.Generic.IEqualityComparer<AnnotationTool>
    {
        public bool Equals(
            AnnotationTool x,
            AnnotationTool y)
        {
            return x == y;
        }

        public int GetHashCode(
            AnnotationTool obj)
        {
            return (int) obj;
        }
    }
}
