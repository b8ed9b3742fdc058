/*
 * Maps AuthSession: a custom-generated id, a version column, timestamps, LastUsed, and the
 * authorized User linked through the UserId column.
 */
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;
using FluentNHibernate.Mapping;

namespace garviNo.Cornerstone.Domain.Repositories.Mappings
{
    public class AuthSessionMap : ClassMap<AuthSession>
    {
        public AuthSessionMap()
        {
            Id(x => x.Id).GeneratedBy.Custom<EntityIdGenerator>();
            Version(x => x.Version);
            Map(x => x.CreatedTime);
            Map(x => x.ModifiedTime);
            Map(x => x.LastUsed);
            References<User>(x => x.AuthorizedUser).Column("UserId");
        }
    }
}
