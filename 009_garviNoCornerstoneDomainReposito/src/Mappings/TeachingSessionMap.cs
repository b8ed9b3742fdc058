/*
 * Maps TeachingSession: scalar session, timing, partner and score columns, foreign keys to Course
 * and AnswerKey, and two owned child sets, students and questions, whose rows point back through
 * TeachingSessionId.
 */
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;
using FluentNHibernate.Mapping;

namespace garviNo.Cornerstone.Domain.Repositories.Mappings
{
    public class TeachingSessionMap : ClassMap<TeachingSession>
    {
        public TeachingSessionMap()
        {
            Id(x => x.Id).GeneratedBy.Custom<EntityIdGenerator>();
            Version(x => x.Version);
            Map(x => x.CreatedTime);
            Map(x => x.ModifiedTime);
            Map(x => x.SessionName);
            Map(x => x.IsEnded);
            Map(x => x.StartTime);
            Map(x => x.AreAggregatesCurrent);
            Map(x => x.EndTime);
            Map(x => x.IsSelfPaced);
            Map(x => x.SentToPartnerSuccess);
            Map(x => x.SentToPartnerTime);
            Map(x => x.PartnerName);
            Map(x => x.PluginId);
            Map(x => x.Average);
            Map(x => x.HighestScore);
            Map(x => x.LowestScore);
            // CourseId and AnswerKeyId hold the referenced rows' ids; an unset reference leaves
            // the column null.
            References<Course>(x => x.Course).Column("CourseId");
            References<AnswerKey>(x => x.AnswerKey).Column("AnswerKeyId");
            // Inverse means each child's own TeachingSession reference writes TeachingSessionId,
            // so that reference must be set on every added child. Cascade.All saves, updates and
            // deletes children together with the session.
            HasMany<TeachingSessionStudent>(x => x.Students).KeyColumn("TeachingSessionId").AsSet().Inverse().Cascade.All();
            HasMany<TeachingSessionQuestion>(x => x.Questions).KeyColumn("TeachingSessionId").AsSet().Inverse().Cascade.All();
        }
    }
}
