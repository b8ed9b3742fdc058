/*
 * Preferences storage whose GetPrefs takes no key and returns one IPreferences.
 */
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Domain.Repositories
{
    public interface IPreferencesRepository : IEntityRepository, IRepository<IPreferences>
    {
        IPreferences GetPrefs();
    }
}
