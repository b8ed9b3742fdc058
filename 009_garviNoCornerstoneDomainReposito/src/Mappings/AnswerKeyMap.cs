using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;
using FluentNHibernate.Mapping;

namespace garviNo.Cornerstone.Domain.Repositories.Mappings
{
    /// <summary>
    /// An answer key owns its questions; the key column sits in the Question table.
    /// </summary>
    public class AnswerKeyMap : ClassMap<AnswerKey>
    {
        public AnswerKeyMap()
        {
            Id(x => x.Id).GeneratedBy.Custom<EntityIdGenerator>();
            Version(x => x.Version);
            Map(x => x.CreatedTime);
            Map(x => x.ModifiedTime);
            Map(x => x.Name);
            Map(x => x.ExternalId);
            Map(x => x.PluginId);
            Map(x => x.TestFilename);
            HasMany<Question>(x => x.Questions).KeyColumn("AnswerKeyId").AsSet().Cascade.All();
        }
    }
}
