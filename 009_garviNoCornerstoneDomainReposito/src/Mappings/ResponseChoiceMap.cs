/*
 * Maps one answer choice: stem, credit value, sequence order, margin of error, grade format and
 * order, and the owning Question, whose QuestionId this side writes.
 */
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;
using FluentNHibernate.Mapping;

namespace garviNo.Cornerstone.Domain.Repositories.Mappings
{
    public class ResponseChoiceMap : ClassMap<ResponseChoice>
    {
        public ResponseChoiceMap()
        {
            Id(x => x.Id).GeneratedBy.Custom<EntityIdGenerator>();
            Version(x => x.Version);
            Map(x => x.CreatedTime);
            Map(x => x.ModifiedTime);
            Map(x => x.Stem);
            Map(x => x.CreditValue);
            Map(x => x.SequenceOrder);
            Map(x => x.MarginOfError);
            Map(x => x.GradeFormat);
            Map(x => x.Order).Column("`Order`");
            References<Question>(x => x.Question).Column("QuestionId");
        }
    }
}
