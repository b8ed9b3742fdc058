/*
 * Pairs the generic MemoryRepository storage with IFavoritePageRepository for IFavoritePage
 * entities, adding no members.
 */
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Repositories;
namespace garviNo.Cornerstone.Domain.Repositories
{
    public class FavoritePageMemoryRepository : MemoryRepository<IFavoritePage>, IFavoritePageRepository
    {
    }
}
