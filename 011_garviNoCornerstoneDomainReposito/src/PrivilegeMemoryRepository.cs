/*
 * Finds a stored IPrivilege by exact, case-sensitive Name and returns the first match, or null if
 * there is none.
 */
using System.Linq;

using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Repositories;
namespace garviNo.Cornerstone.Domain.Repositories
{
    public class PrivilegeMemoryRepository : MemoryRepository<IPrivilege>, IPrivilegeRepository
    {
        public IPrivilege GetByName(string name)
        {
            return this.GetAll().Cast<IPrivilege>().Where(p => p.Name == name).FirstOrDefault();
        }
    }
}
