using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Domain.Repositories
{
    /// <summary>
    /// Storage for Pulse handsets.
    /// </summary>
    public interface IPulseHandsetRepository : IEntityRepository, IRepository<IPulseHandset>
    {
    }
}
