/*
 * Extends the generic IRole repository with lookups by name or Guid, getters for fixed roles, and
 * checks for fixed roles, fixed role names and roles in use.
 */
using System.Collections.Generic;
using System;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.DomainLibrary;
namespace garviNo.Cornerstone.Domain.Repositories
{
    public interface IRoleRepository : IRepository<IRole>, IEntityRepository
    {
        IRole GetByName(string name);
        bool IsFixedRole(IRole role);
        IRole GetFixedAdminRole();
        IRole GetFixedStudentRole();
        IRole GetFixedTeacherRole();
        IRole GetFixedGuestRole();
        IRole GetFixedHelpdeskRole();
        IRole GetFixedReleaseManagerRole();
        bool IsRoleInUse(IRole role);
        bool IsFixedRoleName(string roleName);
        /// <summary>
        /// Guid-keyed like IUserRepository.GetByAuthSessionId.
        /// </summary>
        IRole GetByAuthSessionId(Guid guid);
        IEnumerable<IRole> GetFixedRoles();
    }
}
