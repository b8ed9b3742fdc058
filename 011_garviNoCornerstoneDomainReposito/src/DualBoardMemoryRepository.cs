/*
 * Repository for IDualBoardEntity objects whose one added query, GetDevices, hands back the
 * inherited GetAll result unfiltered and in the same order.
 */
using System.Collections.Generic;

using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Repositories;

namespace garviNo.Cornerstone.Domain.Repositories
{
    public class DualBoardMemoryRepository : MemoryRepository<IDualBoardEntity>, IDualBoardRepository
    {
        public IEnumerable<IDualBoardEntity> GetDevices()
        {
            return this.GetAll();
        }
    }
}
