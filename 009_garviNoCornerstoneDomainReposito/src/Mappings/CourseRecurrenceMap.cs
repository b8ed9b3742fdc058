/*
 * Maps one meeting pattern of a course: start and end times, a flag for each weekday, and the
 * owning Course.
 */
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;
using FluentNHibernate.Mapping;

namespace garviNo.Cornerstone.Domain.Repositories.Mappings
{
    public class CourseRecurrenceMap : ClassMap<CourseRecurrence>
    {
        public CourseRecurrenceMap()
        {
            Id(x => x.Id).GeneratedBy.Custom<EntityIdGenerator>();
            Version(x => x.Version);
            Map(x => x.CreatedTime);
            Map(x => x.ModifiedTime);
            Map(x => x.StartTime);
            Map(x => x.EndTime);
            Map(x => x.MeetsSunday);
            Map(x => x.MeetsMonday);
            Map(x => x.MeetsTuesday);
            Map(x => x.MeetsWednesday);
            Map(x => x.MeetsThursday);
            Map(x => x.MeetsFriday);
            Map(x => x.MeetsSaturday);
            // This reference writes CourseId; CourseMap's Recurrences set is inverse, so this
            // property alone decides the stored link.
            References<Course>(x => x.Course).Column("CourseId");
        }
    }
}
