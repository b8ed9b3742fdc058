/*
 * Serves a single IMobileSettings object: the first one GetAll yields, or null when none is
 * stored.
 */
using System.Linq;

using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Repositories;
namespace garviNo.Cornerstone.Domain.Repositories
{
    public class MobileSettingsMemoryRepository : MemoryRepository<IMobileSettings>, IMobileSettingsRepository
    {
        public IMobileSettings GetMobileSettings()
        {
            return this.GetAll().FirstOrDefault();
        }

    }
}
