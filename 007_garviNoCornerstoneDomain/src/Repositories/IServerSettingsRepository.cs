using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Domain.Repositories
{
    /// <summary>
    /// Storage for the server settings record.
    /// </summary>
    public interface IServerSettingsRepository : IEntityRepository, IRepository<IServerSettings>
    {
    }
}
