/*
 * Binds user entities to the generic MemoryRepository base so that it can stand in as an
 * IUserRepository.
 */
using System;
using System.Collections.Generic;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Repositories;

namespace garviNo.Cornerstone.Domain.Repositories
{
    public class UserMemoryRepository : MemoryRepository<IUser>, IUserRepository
    {
        public IUser GetByAuthSessionId(Guid id)
        {
            throw new NotImplementedException();
        }

        public IUser GetByUsername(string username)
        {
            throw new NotImplementedException();
        }

        public IUser GetByUsernameNoRestrictions(string username)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<IUser> GetRecent(int numberOfMostRecentEntities)
        {
            throw new NotImplementedException();
        }

        public bool ValidateUser(string username, string password)
        {
            throw new NotImplementedException();
        }
    }
}
