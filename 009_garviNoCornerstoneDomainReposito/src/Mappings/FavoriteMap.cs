/*
 * Maps one favorite, with its sequence order, icon, label and file path, and the FavoritePage that
 * holds it.
 */
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;
using FluentNHibernate.Mapping;

namespace garviNo.Cornerstone.Domain.Repositories.Mappings
{
    public class FavoriteMap : ClassMap<Favorite>
    {
        public FavoriteMap()
        {
            Id(x => x.Id).GeneratedBy.Custom<EntityIdGenerator>();
            Version(x => x.Version);
            Map(x => x.CreatedTime);
            Map(x => x.ModifiedTime);
            Map(x => x.SequenceOrder);
            Map(x => x.Icon);
            Map(x => x.Label);
            Map(x => x.FilePath);
            // This side writes FavoritePageId, because FavoritePageMap's set is inverse.
            References<FavoritePage>(x => x.FavoritePage).Column("FavoritePageId");
        }
    }
}
