/*
 * Maps the Student entity to database columns, one per listed property, with an Id from
 * EntityIdGenerator and a Version column for optimistic concurrency.
 */
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;
using FluentNHibernate.Mapping;

namespace garviNo.Cornerstone.Domain.Repositories.Mappings
{
    public class StudentMap : ClassMap<Student>
    {
        public StudentMap()
        {
            Id(x => x.Id).GeneratedBy.Custom<EntityIdGenerator>();
            // NHibernate raises Version on each update and checks the old value in the UPDATE's
            // WHERE clause, so saving a stale copy fails instead of overwriting newer data.
            Version(x => x.Version);
            Map(x => x.CreatedTime);
            Map(x => x.ModifiedTime);
            Map(x => x.FirstName);
            Map(x => x.MiddleName);
            Map(x => x.LastName);
            Map(x => x.SecondLastName);
            Map(x => x.StudentIconUri);
            Map(x => x.StudentId);
            Map(x => x.PartnerId);
            Map(x => x.GradeLevel);
            Map(x => x.Active);
        }
    }
}
