/*
 * Privilege storage with a lookup by name string, matching IPrivilege.Name and
 * IRole.DemandPrivilege.
 */
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Domain.Repositories
{
    public interface IPrivilegeRepository : IRepository<IPrivilege>, IEntityRepository
    {
        IPrivilege GetByName(string name);
    }
}
