/*
 * Stores auth sessions and offers lookups by user or by session Guid, a listing of expired
 * sessions and a per-user delete.
 */
using System;
using System.Collections.Generic;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Domain.Repositories
{
    public interface IAuthSessionRepository : IEntityRepository, IRepository<IAuthSession>
    {
        IEnumerable<IAuthSession> GetExpiredSessions();
        IAuthSession GetCurrentSession(IUser user);
        void DeleteAllSessions(IUser user);
        IUser GetAuthorizedUser(Guid authSessionId);
        /// <summary>
        /// CreateSession returns a Guid from a username and password; GetAuthorizedUser and
        /// EndSession accept a Guid as the session key.
        /// </summary>
        Guid CreateSession(string username, string password);
        void EndSession(Guid authSessionId);
    }
}
