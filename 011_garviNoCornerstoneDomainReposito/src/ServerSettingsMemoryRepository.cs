using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Repositories;

namespace garviNo.Cornerstone.Domain.Repositories
{
    /// <summary>
    /// Class representing the repository of server settings objects.
    /// </summary>
    public class ServerSettingsMemoryRepository : MemoryRepository<IServerSettings>, IServerSettingsRepository
    {
    }
}
