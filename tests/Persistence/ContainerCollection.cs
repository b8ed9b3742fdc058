using Xunit;

namespace Tests.Persistence
{
    /// <summary>
    /// The persistence tests register services and instances in the one application container,
    /// which other tests reconfigure; they run alone, one after another.
    /// </summary>
    [CollectionDefinition("Container", DisableParallelization = true)]
    public class ContainerCollection
    {
    }
}
