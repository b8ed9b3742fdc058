/*
 * Extends the generic IUser repository with lookups by auth session Guid or username and an
 * unrestricted username lookup. It also adds a count-limited recent list and a username and
 * password check that returns a bool.
 */
using System.Collections.Generic;
using System;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.DomainLibrary;
namespace garviNo.Cornerstone.Domain.Repositories
{
    public interface IUserRepository : IRepository<IUser>, IEntityRepository
    {
        IUser GetByAuthSessionId(Guid id);
        IUser GetByUsername(string username);
        IUser GetByUsernameNoRestrictions(string username);
        IEnumerable<IUser> GetRecent(int numberOfMostRecentEntities);
        bool ValidateUser(string username, string password);
    }
}
