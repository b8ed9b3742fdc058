/*
 * Mobile settings storage with a call that returns one IMobileSettings and takes no key.
 */
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Domain.Repositories
{
    public interface IMobileSettingsRepository : IEntityRepository, IRepository<IMobileSettings>
    {
        IMobileSettings GetMobileSettings();
    }
}
