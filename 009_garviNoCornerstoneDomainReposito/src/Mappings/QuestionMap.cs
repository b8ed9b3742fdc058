/*
 * Maps a Question with its text, scoring and format fields, its classification fields, a standard
 * id, its order, and its set of ResponseChoices.
 */
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;
using FluentNHibernate.Mapping;

namespace garviNo.Cornerstone.Domain.Repositories.Mappings
{
    /// <summary>
    /// The standard itself is looked up through StandardId, so only the id is stored.
    /// </summary>
    public class QuestionMap : ClassMap<Question>
    {
        public QuestionMap()
        {
            Id(x => x.Id).GeneratedBy.Custom<EntityIdGenerator>();
            Version(x => x.Version);
            Map(x => x.CreatedTime);
            Map(x => x.ModifiedTime);
            Map(x => x.Stem);
            Map(x => x.PartnerId);
            Map(x => x.Description);
            Map(x => x.QuestionValue);
            Map(x => x.AnswerFormat);
            Map(x => x.QuestionType);
            Map(x => x.QuestionKind);
            Map(x => x.IsIncluded);
            Map(x => x.SnapshotImageFilename);
            Map(x => x.TagId);
            Map(x => x.Topic);
            Map(x => x.Difficulty);
            Map(x => x.LearningObjective);
            Map(x => x.MultiMediaLink);
            Map(x => x.StandardId);
            // The backticks quote the reserved word Order, as in the other maps.
            Map(x => x.Order).Column("`Order`");
            // Cascade.All saves and deletes choices with their question. Because the set is
            // inverse, ResponseChoice.Question writes QuestionId, so a choice must point at its
            // question to be linked.
            HasMany<ResponseChoice>(x => x.ResponseChoices).KeyColumn("QuestionId").AsSet().Inverse().Cascade.All();
        }
    }
}
