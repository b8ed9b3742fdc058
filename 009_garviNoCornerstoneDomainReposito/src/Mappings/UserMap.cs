/*
 * Maps User with credentials and login data, a Role foreign key and an owned bag of AuthSessions
 * keyed by UserId.
 */
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;
using FluentNHibernate.Mapping;

namespace garviNo.Cornerstone.Domain.Repositories.Mappings
{
    public class UserMap : ClassMap<User>
    {
        public UserMap()
        {
            // The table name differs from the class name, so raw SQL must name CornerstoneUser.
            Table("CornerstoneUser");
            Id(x => x.Id).GeneratedBy.Custom<EntityIdGenerator>();
            Version(x => x.Version);
            Map(x => x.CreatedTime);
            Map(x => x.ModifiedTime);
            Map(x => x.Username);
            Map(x => x.Email);
            Map(x => x.PasswordHash);
            Map(x => x.RequiresPasswordChange);
            Map(x => x.LastLoginDate);
            References<Role>(x => x.Role).Column("RoleId");
            // AsBag keeps duplicates, unlike the sets in the other maps. Inverse leaves UserId to
            // be written from the AuthSession side.
            HasMany<AuthSession>(x => x.AuthSessions).KeyColumn("UserId").AsBag().Inverse().Cascade.All();
        }
    }
}
