using Xunit;

namespace Tests.ExamView
{
    /// <summary>
    /// The readers fill shared symbol tables and draw with GDI+ (libgdiplus), so these tests run
    /// one at a time, apart from the parallel ones.
    /// </summary>
    [CollectionDefinition("Drawing", DisableParallelization = true)]
    public class DrawingCollection
    {
    }
}
