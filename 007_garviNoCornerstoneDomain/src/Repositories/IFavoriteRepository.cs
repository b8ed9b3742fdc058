/*
 * Favorite storage with an ascending listing and a lookup by integer sequence order.
 */
using System.Collections.Generic;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Domain.Repositories
{
    public interface IFavoriteRepository : IEntityRepository, IRepository<IFavorite>
    {
        IEnumerable<IFavorite> GetAllInAscendingOrder();
        IFavorite GetFavoriteBySequenceOrder(int sequenceOrder);
    }
}
