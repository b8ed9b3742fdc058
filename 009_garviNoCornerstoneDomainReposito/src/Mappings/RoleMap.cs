/*
 * Maps the Role entity to the CornerstoneRole table with Fluent NHibernate, with a version column
 * for optimistic concurrency and a many-to-many link to privileges.
 */
using System;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;
using FluentNHibernate.Mapping;

namespace garviNo.Cornerstone.Domain.Repositories.Mappings
{
    public class RoleMap : ClassMap<Role>
    {
        public RoleMap()
        {
            Table("CornerstoneRole");
            Id(x => x.Id).GeneratedBy.Custom<EntityIdGenerator>();
            Version(x => x.Version);
            Map(x => x.CreatedTime);
            Map(x => x.Name);
            // Saving or updating a role also saves its privileges; each link is a RolePrivileges
            // row of RoleId and PrivilegeId.
            HasManyToMany<Privilege>(x => x.Privileges)
                .Cascade.SaveUpdate()
                .Table("RolePrivileges")
                .ParentKeyColumn("RoleId")
                .ChildKeyColumn("PrivilegeId");
        }
    }
}
