/*
 * Maps Course: its identifying, naming, scheduling and partner fields, plus two child sets,
 * Students and Recurrences, both keyed on CourseId.
 */
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;
using FluentNHibernate.Mapping;

namespace garviNo.Cornerstone.Domain.Repositories.Mappings
{
    /// <summary>
    /// Students and recurrences are owned by the other side (CourseStudent.Course, CourseRecurrence.Course).
    /// </summary>
    public class CourseMap : ClassMap<Course>
    {
        public CourseMap()
        {
            Id(x => x.Id).GeneratedBy.Custom<EntityIdGenerator>();
            // Version turns on NHibernate optimistic locking: each update checks this column and
            // bumps it, so saving a stale copy fails.
            Version(x => x.Version);
            Map(x => x.CreatedTime);
            Map(x => x.ModifiedTime);
            Map(x => x.IsActive);
            Map(x => x.PluginId);
            Map(x => x.Name);
            Map(x => x.Abbreviation);
            Map(x => x.CourseId);
            Map(x => x.Period);
            Map(x => x.CourseIconUri);
            Map(x => x.Section);
            Map(x => x.StartDate);
            Map(x => x.EndDate);
            Map(x => x.PartnerId);
            // Cascade.All saves and deletes a course's CourseStudent and CourseRecurrence rows
            // together with the course.
            HasMany<CourseStudent>(x => x.Students).KeyColumn("CourseId").AsSet().Inverse().Cascade.All();
            HasMany<CourseRecurrence>(x => x.Recurrences).KeyColumn("CourseId").AsSet().Inverse().Cascade.All();
        }
    }
}
