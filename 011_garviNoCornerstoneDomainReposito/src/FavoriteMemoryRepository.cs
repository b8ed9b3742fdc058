/*
 * Reads stored IFavorite items by their SequenceOrder, either all of them sorted ascending or the
 * single item at one position.
 */
using System.Collections.Generic;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Repositories;
using System.Linq;

namespace garviNo.Cornerstone.Domain.Repositories
{
    public class FavoriteMemoryRepository : MemoryRepository<IFavorite>, IFavoriteRepository
    {
        public IEnumerable<IFavorite> GetAllInAscendingOrder()
        {
            // Deferred query: the sort runs each time the result is enumerated, and equal
            // SequenceOrder values keep their GetAll order.
            return (from ss in GetAll() orderby ss.SequenceOrder select ss);            
        }

        public IFavorite GetFavoriteBySequenceOrder(int sequenceOrder)
        {
            // Null when no item has that SequenceOrder; with duplicates, the first in GetAll order
            // wins.
            return (from ss in GetAll() where ss.SequenceOrder == sequenceOrder select ss).FirstOrDefault();
        }
    }
}
