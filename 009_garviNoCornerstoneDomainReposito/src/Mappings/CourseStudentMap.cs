/*
 * Maps the link between a course and a student, with the sticker and device ids stored on it. The
 * two references own the CourseId and StudentId columns.
 */
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;
using FluentNHibernate.Mapping;

namespace garviNo.Cornerstone.Domain.Repositories.Mappings
{
    public class CourseStudentMap : ClassMap<CourseStudent>
    {
        public CourseStudentMap()
        {
            Id(x => x.Id).GeneratedBy.Custom<EntityIdGenerator>();
            Version(x => x.Version);
            Map(x => x.CreatedTime);
            Map(x => x.ModifiedTime);
            Map(x => x.StickerId);
            Map(x => x.DeviceId);
            References<Course>(x => x.Course).Column("CourseId");
            References<Student>(x => x.Student).Column("StudentId");
        }
    }
}
