/*
 * Ties an authorized user to the time the session was last used.
 */
using System;
using garviNo.Cornerstone.DomainLibrary;

namespace garviNo.Cornerstone.Domain.Entities
{
    public interface IAuthSession : IEntity
    {
        DateTime LastUsed { get; set; }
        IUser AuthorizedUser { get; set; }
    }
}
