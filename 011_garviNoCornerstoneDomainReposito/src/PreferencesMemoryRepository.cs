/*
 * Returns one IPreferences object, the first that GetAll yields, or null when the repository holds
 * none.
 */
using System.Linq;

using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Repositories;
namespace garviNo.Cornerstone.Domain.Repositories
{
    public class PreferencesMemoryRepository : MemoryRepository<IPreferences>, IPreferencesRepository
    {
        public IPreferences GetPrefs()
        {
            return this.GetAll().FirstOrDefault();
        }
    }
}
