/*
 * Three hotspot positions; CENTER is zero, so it is the default value of this enum.
 */
namespace garviNo.Desktop.Annotation
{
    using System.Diagnostics.CodeAnalysis;

    public enum HotspotLocation
    {
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "int")]
        CENTER,
        PENPOINT,
        HIGHLIGHTERBLADE
    }
}
