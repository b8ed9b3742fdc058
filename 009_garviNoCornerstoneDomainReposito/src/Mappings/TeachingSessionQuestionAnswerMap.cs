/*
 * Maps one answer of a session question. SessionQuestionId links it to its TeachingSessionQuestion
 * and is the column that question's inverse Answers set is keyed on.
 */
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;
using FluentNHibernate.Mapping;

namespace garviNo.Cornerstone.Domain.Repositories.Mappings
{
    public class TeachingSessionQuestionAnswerMap : ClassMap<TeachingSessionQuestionAnswer>
    {
        public TeachingSessionQuestionAnswerMap()
        {
            Id(x => x.Id).GeneratedBy.Custom<EntityIdGenerator>();
            Version(x => x.Version);
            Map(x => x.CreatedTime);
            Map(x => x.ModifiedTime);
            Map(x => x.Answer);
            Map(x => x.DisplayValue);
            Map(x => x.IsCorrect);
            // As the owning side of that link, this reference is what writes SessionQuestionId.
            References<TeachingSessionQuestion>(x => x.SessionQuestion).Column("SessionQuestionId");
        }
    }
}
