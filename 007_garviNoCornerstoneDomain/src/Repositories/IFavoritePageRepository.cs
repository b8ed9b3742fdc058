using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Domain.Repositories
{
    /// <summary>
    /// Storage for favorite pages.
    /// </summary>
    public interface IFavoritePageRepository : IEntityRepository, IRepository<IFavoritePage>
    {
    }
}
