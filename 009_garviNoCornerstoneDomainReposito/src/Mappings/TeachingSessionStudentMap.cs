/*
 * Maps a student's part in one teaching session: pad and device ids, the id and name entered for
 * the session, score counts, and references to the Student and the TeachingSession.
 */
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;
using FluentNHibernate.Mapping;

namespace garviNo.Cornerstone.Domain.Repositories.Mappings
{
    public class TeachingSessionStudentMap : ClassMap<TeachingSessionStudent>
    {
        public TeachingSessionStudentMap()
        {
            Id(x => x.Id).GeneratedBy.Custom<EntityIdGenerator>();
            Version(x => x.Version);
            Map(x => x.CreatedTime);
            Map(x => x.ModifiedTime);
            Map(x => x.HasAnyResponses);
            Map(x => x.PadId);
            Map(x => x.DeviceId);
            Map(x => x.StudentIdInputForSession);
            Map(x => x.PercentCorrect);
            Map(x => x.NumberCorrect);
            Map(x => x.NumberIncorrect);
            Map(x => x.NumberUnresponded);
            Map(x => x.StudentNameForSession);
            References<Student>(x => x.Student).Column("StudentId");
            // This reference writes TeachingSessionId for TeachingSessionMap's inverse Students
            // set; if it is left null, the row is saved with no session link.
            References<TeachingSession>(x => x.TeachingSession).Column("TeachingSessionId");
        }
    }
}
