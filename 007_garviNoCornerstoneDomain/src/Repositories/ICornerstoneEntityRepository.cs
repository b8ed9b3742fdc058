using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Domain.Repositories
{
    /// <summary>
    /// Storage for Cornerstone entities of any kind.
    /// </summary>
    public interface ICornerstoneEntityRepository : IEntityRepository, IRepository<ICornerstoneEntity>
    {
    }
}
