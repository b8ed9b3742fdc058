/*
 * Maps a named page of favorites and its set of Favorite entries, keyed on FavoritePageId.
 */
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;
using FluentNHibernate.Mapping;

namespace garviNo.Cornerstone.Domain.Repositories.Mappings
{
    public class FavoritePageMap : ClassMap<FavoritePage>
    {
        public FavoritePageMap()
        {
            Id(x => x.Id).GeneratedBy.Custom<EntityIdGenerator>();
            Version(x => x.Version);
            Map(x => x.CreatedTime);
            Map(x => x.ModifiedTime);
            Map(x => x.PageName);
            // Cascade.All saves and deletes a page's favorites with the page; Inverse leaves the
            // key to Favorite.FavoritePage.
            HasMany<Favorite>(x => x.Favorites).KeyColumn("FavoritePageId").AsSet().Inverse().Cascade.All();
        }
    }
}
