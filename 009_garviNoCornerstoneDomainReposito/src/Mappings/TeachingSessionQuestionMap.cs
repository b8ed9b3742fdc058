/*
 * Maps a question as used in one teaching session: result and answer-choice flags, links to the
 * Question, a LessonScreenshot and the owning TeachingSession, and owned sets of answers and
 * student responses.
 */
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;
using FluentNHibernate.Mapping;

namespace garviNo.Cornerstone.Domain.Repositories.Mappings
{
    public class TeachingSessionQuestionMap : ClassMap<TeachingSessionQuestion>
    {
        public TeachingSessionQuestionMap()
        {
            Id(x => x.Id).GeneratedBy.Custom<EntityIdGenerator>();
            Version(x => x.Version);
            Map(x => x.CreatedTime);
            Map(x => x.ModifiedTime);
            Map(x => x.AllCorrect);
            Map(x => x.AllIncorrect);
            Map(x => x.IsOmitted);
            Map(x => x.UseSpecifiedAnswer);
            Map(x => x.UseCorrectAnswer);
            Map(x => x.IsPercentageCurrent);
            References<Question>(x => x.Question).Column("QuestionId");
            References<LessonScreenshot>(x => x.Screenshot).Column("ScreenshotId");
            // Uses the same TeachingSessionId column that TeachingSessionMap's Questions set is
            // keyed on. Because that set is inverse, this reference writes the column.
            References<TeachingSession>(x => x.TeachingSession).Column("TeachingSessionId");
            // Answers are saved and deleted with the question; AsSet drops entries that are equal
            // to one already held.
            HasMany<TeachingSessionQuestionAnswer>(x => x.Answers).KeyColumn("SessionQuestionId").AsSet().Inverse().Cascade.All();
            HasMany<TeachingSessionResponse>(x => x.StudentResponses).KeyColumn("TeachingSessionQuestionId").AsSet().Inverse().Cascade.All();
        }
    }
}
