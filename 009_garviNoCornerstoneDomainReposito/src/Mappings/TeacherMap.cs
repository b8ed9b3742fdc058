/*
 * Maps Teacher like the other entity maps: an Id from EntityIdGenerator, a Version for concurrency
 * checks, timestamps and plain name, email and id columns.
 */
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;
using FluentNHibernate.Mapping;

namespace garviNo.Cornerstone.Domain.Repositories.Mappings
{
    public class TeacherMap : ClassMap<Teacher>
    {
        public TeacherMap()
        {
            Id(x => x.Id).GeneratedBy.Custom<EntityIdGenerator>();
            Version(x => x.Version);
            Map(x => x.CreatedTime);
            Map(x => x.ModifiedTime);
            Map(x => x.FirstName);
            Map(x => x.LastName);
            // Email is mapped as a plain column; no uniqueness is declared here.
            Map(x => x.Email);
            Map(x => x.TeacherId);
        }
    }
}
