/*
 * Maps a Standard entry: ids, interest and active flags, node label, an IsStandard flag, and its
 * state, document, subject, year, grade, level, label, number, title and description.
 */
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;
using FluentNHibernate.Mapping;

namespace garviNo.Cornerstone.Domain.Repositories.Mappings
{
    /// <summary>
    /// The full namespace here must match the type named in CornerstonePersistenceConfiguration.
    /// </summary>
    public class StandardMap : ClassMap<garviNo.Cornerstone.Domain.Entities.Standard>
    {
        public StandardMap()
        {
            Id(x => x.Id).GeneratedBy.Custom<EntityIdGenerator>();
            Version(x => x.Version);
            Map(x => x.CreatedTime);
            Map(x => x.ModifiedTime);
            Map(x => x.SimpleId);
            Map(x => x.IsOfInterest);
            Map(x => x.IsActive);
            Map(x => x.NodeLabel);
            Map(x => x.IsStandard);
            Map(x => x.State);
            Map(x => x.Document);
            Map(x => x.Subject);
            Map(x => x.Year);
            Map(x => x.Grade);
            Map(x => x.Level);
            Map(x => x.Label);
            Map(x => x.Number);
            Map(x => x.Title);
            Map(x => x.Description);
            Map(x => x.ABId);
            // LevelParentId is a plain value, not a mapped reference, so NHibernate neither loads
            // nor checks a parent Standard.
            Map(x => x.LevelParentId);
        }
    }
}
